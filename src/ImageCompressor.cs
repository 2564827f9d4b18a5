using SkiaSharp;

public class ImageCompressor
{
    public static async Task<Stream> CompressImage(Stream imageStream, long targetSizeInBytes)
    {
        using var managedStream = new SKManagedStream(imageStream);
        using var bitmap = SKBitmap.Decode(managedStream);

        // Quality steps down by 10 per pass (100, 90, … 10), so there are at most ten encodes, and
        // the last one tried is 10 even if the target is never met.
        int quality = 100;
        long size;
        Stream resultStream = new MemoryStream();

        do
        {
            resultStream.SetLength(0);
            using var image = SKImage.FromBitmap(bitmap);
            using var data = image.Encode(SKEncodedImageFormat.Jpeg, quality);
            resultStream = new MemoryStream(data.ToArray());
            size = resultStream.Length;
            // Decremented after encoding, so when the loop exits, quality is one step below the
            // last level used. For example, if 70 fits, it leaves at 60.
            quality -= 10;
        } while (size > targetSizeInBytes && quality > 0);

        // Rotate the resultant bitmap 90 degrees counterclockwise
        SKBitmap rotatedBitmap = RotateBitmap(bitmap, -90);

        try
        {
            resultStream.SetLength(0);
            using var image = SKImage.FromBitmap(rotatedBitmap);
            // Re-encodes the rotated picture at the last quality the loop used.
            using var data = image.Encode(SKEncodedImageFormat.Jpeg, quality + 10);
            resultStream = new MemoryStream(data.ToArray());
        }
        finally
        {
            rotatedBitmap?.Dispose();
        }

        // Rewound so the caller reads from the start.
        resultStream.Position = 0;
        return resultStream;
    }

    public static SKBitmap RotateBitmap(SKBitmap originalBitmap, float degrees)
    {
        // A quarter turn swaps the width and the height.
        SKBitmap rotatedBitmap = new SKBitmap(originalBitmap.Height, originalBitmap.Width);

        using (SKCanvas canvas = new SKCanvas(rotatedBitmap))
        {
            canvas.Clear(SKColors.Transparent);

            canvas.Save();

            // Translate to the center
            canvas.Translate(rotatedBitmap.Width / 2, rotatedBitmap.Height / 2);

            // Rotate
            canvas.RotateDegrees(degrees);

            // Draw the original bitmap centered at the new position
            canvas.DrawBitmap(originalBitmap, -originalBitmap.Width / 2, -originalBitmap.Height / 2);

            canvas.Restore();
        }

        return rotatedBitmap;
    }
}
