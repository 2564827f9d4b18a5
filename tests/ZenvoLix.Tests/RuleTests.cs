/*
 * Checks, without starting a device, rules that several app helpers keep, by calling each one
 * directly and asserting on its result. The areas covered are query strings built from an object's
 * JSON names, the scheduler converters that paint blocked days, vacation and employee model
 * properties, the shared colour sequence, the JPEG compressor and the letter suffix used in face
 * enrolment. The tests stand alone, except that the colour test moves static sequencer state and
 * must reset it at the end. The enrolment test reaches a private method by reflection, on an
 * object built without running its constructor.
 */
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using SkiaSharp;
using ZenvoLix.API;
using ZenvoLix.Controls;
using ZenvoLix.Converters;
using ZenvoLix.Helpers;
using ZenvoLix.Models;
using ZenvoLix.Models.Dto;

namespace ZenvoLix.Tests;

/// <summary>
/// The rules the jobs rest on that need no device: the query, the converters, the models' rules,
/// the colour rotation, the compressor and the enrolment's letter suffix.
/// </summary>
public class RuleTests
{
    /// <summary>
    /// A throwaway type whose properties each exercise one serializer case: a JsonProperty rename,
    /// a JsonIgnore, a null value, an enum and text that needs escaping.
    /// </summary>
    class Query
    {
        [JsonProperty("first_name")]
        public string Name { get; set; }
        [JsonIgnore]
        public string Secret { get; set; }
        public string Missing { get; set; }
        public TransactionTypes Type { get; set; }
        public string Text { get; set; }
    }

    [Fact]
    public void QueryUsesJsonNamesSkipsIgnoredSendsNullAndEnumNumbers()
    {
        var query = new Query { Name = "Ann", Secret = "x", Type = TransactionTypes.Out, Text = "a b&c" };

        // Name goes out as first_name and Secret is dropped. Missing is written as the word null,
        // and Type as its number (Out gives 2). In Text the space becomes + and the & becomes %26,
        // so it cannot split the pair.
        Assert.Equal("first_name=Ann&Missing=null&Type=2&Text=a+b%26c", Serialize.ToQueryString(query));
    }

    /// <summary>
    /// A midnight value; the converter tests offset from it by hours and days to land on either
    /// side of each block's edges.
    /// </summary>
    static readonly DateTime Third = new DateTime(2026, 3, 3);

    [Fact]
    public void TopConverterMarksDaysFromTheStartDayUpToTheEnd()
    {
        // The block starts mid-morning on Third and ends at midnight two days later. The asserts
        // require Third and the next day to be marked, even though the start is mid-day, but not
        // the end day or the day before.
        var converter = new SchedulerTopBGConverter { BlockedDates = new List<VacationBlockoutDto> { new VacationBlockoutDto { StartTime = Third.AddHours(8), EndTime = Third.AddDays(2) } } };

        Assert.Equal(Brush.IndianRed, converter.Convert(Third, null, null, null));
        Assert.Equal(Brush.IndianRed, converter.Convert(Third.AddDays(1), null, null, null));
        Assert.Equal(Brush.Transparent, converter.Convert(Third.AddDays(2), null, null, null));
        Assert.Equal(Brush.Transparent, converter.Convert(Third.AddDays(-1), null, null, null));
    }

    [Fact]
    public void BottomConverterTestsNoonAndBackgroundConverterStaysClear()
    {
        // Blocks run noon to noon. The bottom converter must mark Third and the next day but not
        // the end day, and must give Transparent for a value that is not a date.
        var blocks = new List<VacationBlockoutDto> { new VacationBlockoutDto { StartTime = Third.AddHours(12), EndTime = Third.AddDays(2).AddHours(12) } };
        var bottom = new SchedulerBottomBGConverter { BlockedDates = blocks };
        // This block has only a StartTime, and the asserts require even its start day to stay
        // transparent.
        var background = new SchedulerBGConverter { BlockedDates = new List<VacationBlockoutDto> { new VacationBlockoutDto { StartTime = Third } } };

        Assert.Equal(Brush.IndianRed, bottom.Convert(Third, null, null, null));
        Assert.Equal(Brush.IndianRed, bottom.Convert(Third.AddDays(1), null, null, null));
        Assert.Equal(Brush.Transparent, bottom.Convert(Third.AddDays(2), null, null, null));
        Assert.Equal(Brush.Transparent, bottom.Convert("not a date", null, null, null));
        Assert.Equal(Brush.Transparent, background.Convert(Third, null, null, null));
    }

    [Fact]
    public void VacationStatusGivesColourAndTextAndTimesKeepTheirDate()
    {
        var approved = new VacationRequest { vacationRequestStatusId = VacationRequestStatus.Approved, StartTime = Third.AddHours(8), EndTime = Third.AddHours(9) };
        // A request with no status set, expected to give a white background and empty text.
        var unknown = new VacationRequest();

        // Setting the time-only properties must replace just the time part of StartTime and
        // EndTime and keep Third's date, so 14:00 and 16:30 land on Third.
        approved.StartTime_tmspan = new TimeOnly(14, 0);
        approved.EndTimee_tmspan = new TimeOnly(16, 30);

        Assert.Equal(Brush.Green, VacationAppointment.GetAppointmentBackground(approved));
        Assert.Equal("Approved", VacationAppointment.GetAppointmentText(approved));
        Assert.Equal(Brush.Red, VacationAppointment.GetAppointmentBackground(new VacationRequest { vacationRequestStatusId = VacationRequestStatus.Denied }));
        Assert.Equal(Brush.White, VacationAppointment.GetAppointmentBackground(unknown));
        Assert.Equal("", VacationAppointment.GetAppointmentText(unknown));
        Assert.Equal(Third.AddHours(14), approved.StartTime);
        Assert.Equal(Third.AddHours(16.5), approved.EndTime);
    }

    [Fact]
    public void EmployeeStatusReadsAndWritesTheIdAndNoPhotoListShowsNoPhotos()
    {
        var employee = new Employee();
        // A new Employee must start with NoStatus and the expected photo glyph string.
        Assert.Equal(AttendanceStatus.NoStatus, employee.EmployeeStatusEnumId);
        Assert.Equal("\uf00D", employee.photoSetup);

        // The enum property writes through to the numeric id, so Absent stores 2 and reads back as
        // Absent.
        employee.EmployeeStatusEnumId = AttendanceStatus.Absent;

        Assert.Equal(2, employee.employeeStatusId);
        Assert.Equal(AttendanceStatus.Absent, employee.EmployeeStatusEnumId);
    }

    [Fact]
    public void ColourRotationPairsTextAndWrapsBackToOrangeRed()
    {
        // The sequencer is static, so the index is set first. From index 0, each colour pairs with
        // a text colour: PaleVioletRed with black, then Red with white.
        ColorSequencerHelper.ResetIntex(0);
        Assert.Equal(Brush.PaleVioletRed, ColorSequencerHelper.GetColor());
        Assert.Equal(Colors.Black, ColorSequencerHelper.GetTextColor());
        Assert.Equal(Brush.Red, ColorSequencerHelper.GetColor());
        Assert.Equal(Colors.White, ColorSequencerHelper.GetTextColor());

        // From index 21 the calls give Black, then one null, then OrangeRed, so the sequence wraps
        // back to OrangeRed.
        ColorSequencerHelper.ResetIntex(21);
        Assert.Equal(Brush.Black, ColorSequencerHelper.GetColor());
        Assert.Null(ColorSequencerHelper.GetColor());
        Assert.Equal(Brush.OrangeRed, ColorSequencerHelper.GetColor());
        // Resets to the default index so later tests do not inherit the moved position.
        ColorSequencerHelper.ResetIntex();
    }

    /// <summary>
    /// Encodes at quality 100 with a red left half and a blue right half; a height of 0 means
    /// square. Noisy overwrites size*size pixels, which is every pixel of a 200 square, with seeded
    /// random colours, so the output is large but the same on every run.
    /// </summary>
    static MemoryStream HalfRedHalfBlue(int size, bool noisy = false, int height = 0)
    {
        using var bitmap = new SKBitmap(size, height > 0 ? height : size);
        using (var canvas = new SKCanvas(bitmap))
        {
            canvas.Clear(SKColors.Red);
            canvas.DrawRect(size / 2, 0, size / 2, bitmap.Height, new SKPaint { Color = SKColors.Blue });
        }
        var random = new Random(1);
        for (int i = 0; noisy && i < size * size; i++)
        {
            bitmap.SetPixel(i % size, i / size, new SKColor((byte)random.Next(256), (byte)random.Next(256), (byte)random.Next(256)));
        }
        return new MemoryStream(SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Jpeg, 100).ToArray());
    }

    [Fact]
    public async Task CompressorRotatesCounterclockwiseAndStepsQualityDown()
    {
        // 5242880 bytes (5 MiB) leaves ample room, while a limit of 1 byte forces tight to step
        // its quality down.
        var roomy = await ImageCompressor.CompressImage(HalfRedHalfBlue(200, height: 100), 5242880);
        var noisy = await ImageCompressor.CompressImage(HalfRedHalfBlue(200, true), 5242880);
        var tight = await ImageCompressor.CompressImage(HalfRedHalfBlue(200, true), 1);
        using var turned = ImageCompressor.RotateBitmap(SKBitmap.Decode(HalfRedHalfBlue(200, true)), -90);

        // The stream comes back rewound, ready to read.
        Assert.Equal(0, roomy.Position);
        // Noisy fits under the limit, so its length must equal a quality-100 encode of the same
        // image turned by -90.
        Assert.Equal(SKImage.FromBitmap(turned).Encode(SKEncodedImageFormat.Jpeg, 100).Size, noisy.Length);
        Assert.True(tight.Length < noisy.Length / 4);
        using var rotated = SKBitmap.Decode(roomy);
        // A 200x100 input comes back 100 wide and 200 tall. The counterclockwise turn puts the
        // blue right half on top and the red left half at the bottom.
        Assert.Equal((100, 200), (rotated.Width, rotated.Height));
        Assert.True(rotated.GetPixel(50, 20).Blue > 200, "the right half turns to the top");
        Assert.True(rotated.GetPixel(50, 180).Red > 200, "the left half turns to the bottom");
    }

    [Fact]
    public void EnrolmentSuffixCountsInLetters()
    {
        // GetUninitializedObject skips the constructor, and the lambda calls the private
        // GetUniqueLetter by reflection.
        var capture = (FacialCapture)RuntimeHelpers.GetUninitializedObject(typeof(FacialCapture));
        var letter = (int count) => (string)typeof(FacialCapture).GetMethod("GetUniqueLetter", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(capture, new object[] { count });

        // Counts map like spreadsheet columns: 0 gives a, 25 gives z, 26 gives aa and 27 gives ab.
        // A negative count throws, and Invoke wraps the error in TargetInvocationException.
        Assert.Equal("a", letter(0));
        Assert.Equal("z", letter(25));
        Assert.Equal("aa", letter(26));
        Assert.Equal("ab", letter(27));
        Assert.Throws<System.Reflection.TargetInvocationException>(() => letter(-1));
    }
}
