// Stand-in for the Android views behind MAUI elements: no drawing, but children get handlers and navigation completes.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Platform;

namespace ZenvoLix.Host;

static class Headless
{
    public static readonly PropertyMapper<IElement, IElementHandler> Properties = new();

    /// <summary>
    /// Navigation completes as soon as it is requested, with the requested stack, where MAUI's
    /// Android handlers finish it only after the platform transition; no other command does
    /// anything here.
    /// </summary>
    public static readonly CommandMapper<IElement, IElementHandler> Commands = new()
    {
        ["RequestNavigation"] = (h, view, arg) => ((IStackNavigation)view).NavigationFinished(((NavigationRequest)arg).NavigationStack),
    };

    /// <summary>Gives the element's children handlers now and when added; a Shell section builds its current page.</summary>
    public static void Attach(IElement element, IMauiContext context)
    {
        var e = (Element)element;
        e.ChildAdded += (_, a) => Give(a.Element, context);
        foreach (var child in ((IElementController)e).LogicalChildren.ToArray())
            Give(child, context);
        if (e is ShellSection section)
            ((IShellContentController)section.CurrentItem)?.GetOrCreateContent();
    }

    public static void Give(Element element, IMauiContext context)
    {
        if (element.Handler == null)
            element.ToHandler(context);
    }
}

sealed class HeadlessViewHandler() : ViewHandler<IView, object>(Headless.Properties, Headless.Commands)
{
    protected override object CreatePlatformView() => new();

    public override void SetVirtualView(IView view)
    {
        base.SetVirtualView(view);
        Headless.Attach(view, MauiContext);
    }
}

sealed class HeadlessElementHandler() : ElementHandler<IElement, object>(Headless.Properties, Headless.Commands)
{
    protected override object CreatePlatformElement() => new();

    public override void SetVirtualView(IElement view)
    {
        base.SetVirtualView(view);
        Headless.Attach(view, MauiContext);
    }
}

sealed class HeadlessHandlers : IMauiHandlersFactory
{
    public Type GetHandlerType(Type type) => typeof(IView).IsAssignableFrom(type) ? typeof(HeadlessViewHandler) : typeof(HeadlessElementHandler);
    public IElementHandler GetHandler(Type type) => (IElementHandler)Activator.CreateInstance(GetHandlerType(type));
    public IElementHandler GetHandler<T>() where T : IElement => GetHandler(typeof(T));
    /// <summary>
    /// Unlike MAUI's factory, which returns its registered handler collection, this one throws,
    /// since every type is served by one of two headless handlers.
    /// </summary>
    public IMauiHandlersCollection GetCollection() => throw new NotSupportedException("Handlers here are headless, none registered");
    public object GetService(Type type) => GetHandler(type);
}

/// <summary>The device's services: headless handlers and the alert dialog, the app's own services for the rest.</summary>
sealed class DeviceServices(IServiceProvider app, Func<Page, AlertArguments, Task<bool>> alert) : IServiceProvider, IKeyedServiceProvider
{
    static readonly IMauiHandlersFactory handlers = new HeadlessHandlers();

    public object GetService(Type type) => type == typeof(IMauiHandlersFactory) ? handlers : app.GetService(type);

    public object GetKeyedService(Type type, object key) =>
        Equals(key, "Microsoft.Maui.Controls.DisplayAlert") ? alert : ((IKeyedServiceProvider)app).GetKeyedService(type, key);

    public object GetRequiredKeyedService(Type type, object key) =>
        GetKeyedService(type, key) ?? throw new InvalidOperationException($"No service {type} for key {key}");
}
