// Stand-in for the Syncfusion.Maui.DataForm package: one Label and Entry (or Picker) per item.
using System.Collections;
using System.Collections.ObjectModel;
using System.Reflection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.DataForm;

/// <summary>
/// Unlike the Syncfusion data form, which can generate editors from DataObject's properties when
/// AutoGenerateItems is true and by default commits an edit as its editor loses focus, this builds
/// one Label and an Entry or Picker only from Items, with no numeric editor, layout type or
/// validation. It writes values into DataObject only when Commit is called.
/// </summary>
public enum DataFormLayoutType { Default, TextInputLayout }

public class SfDataForm : ContentView
{
    public static readonly BindableProperty DataObjectProperty = BindableProperty.Create(nameof(DataObject), typeof(object), typeof(SfDataForm),
        propertyChanged: (b, o, n) => ((SfDataForm)b).Build());

    readonly List<(DataFormItem Item, View Editor)> editors = new();

    public SfDataForm()
    {
        Items.CollectionChanged += (s, e) =>
        {
            foreach (DataFormItem item in e.NewItems ?? Array.Empty<DataFormItem>())
                item.PropertyChanged += (_, args) => { if (args.PropertyName == nameof(DataFormPickerItem.ItemsSource)) Build(); };
            Build();
        };
    }

    public object DataObject
    {
        get => GetValue(DataObjectProperty);
        set => SetValue(DataObjectProperty, value);
    }

    public ObservableCollection<DataFormItem> Items { get; } = new();
    public bool AutoGenerateItems { get; set; }
    public DataFormTextStyle LabelTextStyle { get; set; }
    public DataFormTextStyle EditorTextStyle { get; set; }

    PropertyInfo Field(DataFormItem item) => DataObject?.GetType().GetProperty(item.FieldName);

    void Build()
    {
        var layout = new VerticalStackLayout();
        editors.Clear();
        foreach (var item in Items)
        {
            var value = Field(item)?.GetValue(DataObject);
            View editor;
            if (item is DataFormPickerItem p)
            {
                var choices = (p.ItemsSource ?? (value is Enum ? Enum.GetValues(value.GetType()) : Array.Empty<object>())).Cast<object>().ToList();
                var picker = new Picker { ItemsSource = choices, ItemDisplayBinding = p.DisplayMemberPath == null ? null : new Binding(p.DisplayMemberPath), TextColor = EditorTextStyle?.TextColor };
                picker.SelectedItem = choices.FirstOrDefault(c => Equals(p.ValueOf(c), value));
                editor = picker;
            }
            else
                editor = new Entry { Text = value?.ToString(), TextColor = EditorTextStyle?.TextColor };
            editor.IsEnabled = !item.IsReadOnly;
            editors.Add((item, editor));
            layout.Add(new Label { Text = item.LabelText, TextColor = LabelTextStyle?.TextColor });
            layout.Add(editor);
        }
        Content = layout;
    }

    /// <summary>Writes each editable editor back into DataObject, converted to the field's type.</summary>
    public void Commit()
    {
        foreach (var (item, editor) in editors)
        {
            var field = Field(item);
            if (item.IsReadOnly || field == null)
                continue;
            if (editor is Picker picker)
            {
                if (picker.SelectedItem != null)
                    field.SetValue(DataObject, ((DataFormPickerItem)item).ValueOf(picker.SelectedItem));
                continue;
            }
            var text = ((Entry)editor).Text;
            var type = Nullable.GetUnderlyingType(field.PropertyType) ?? field.PropertyType;
            if (type == typeof(string))
                field.SetValue(DataObject, text ?? "");
            else if (string.IsNullOrEmpty(text))
                field.SetValue(DataObject, null);
            else
                field.SetValue(DataObject, Convert.ChangeType(text, type));
        }
    }
}

public class DataFormTextStyle : BindableObject
{
    public Color TextColor { get; set; }
}

public class DataFormItem : BindableObject
{
    public string FieldName { get; set; }
    public string LabelText { get; set; }
    public bool IsReadOnly { get; set; }
    public DataFormLayoutType LayoutType { get; set; }
}

public class DataFormTextItem : DataFormItem { }

public class DataFormNumericItem : DataFormItem { }

public class DataFormPickerItem : DataFormItem
{
    public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(DataFormPickerItem));

    public IEnumerable ItemsSource
    {
        get => (IEnumerable)GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public string DisplayMemberPath { get; set; }
    public string SelectedValuePath { get; set; }

    internal object ValueOf(object choice) => SelectedValuePath == null ? choice : choice.GetType().GetProperty(SelectedValuePath)?.GetValue(choice);
}
