/*
 * Turns an RGBA image into a packed one-bit-per-pixel byte array, changing the caller's image in
 * place. The public method optionally resizes the image, sets a white background, converts it to
 * grayscale, applies Stucki dithering and optionally rotates and flips it. The private overload
 * then packs pure-black pixels row by row, with the most significant bit first.
 */
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Advanced;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

namespace RentaRa.Common.Extensions
{
	public static class ImageSharpExtensions
	{
		public static byte[] ToSingleBitPixelByteArray(this Image<Rgba32> image, bool rasterFormat = true, int? maxWidth = null, int? maxHeight = null, float threshold = 0.5f)
		{
			image.Mutate(img =>
			{
				if (maxWidth.HasValue || maxHeight.HasValue)
				{
					// ResizeMode.Max keeps the aspect ratio inside the bounds, and a missing bound
					// becomes int.MaxValue so only the given one limits the size.
					img.Resize(new ResizeOptions
					{
						Mode = ResizeMode.Max,
						Size = new Size(maxWidth ?? int.MaxValue, maxHeight ?? int.MaxValue)
					});
				}

				// Set the background color to white
				img.BackgroundColor(Color.White);
				// Apply a binary dithering filter
				img.Grayscale().BinaryDither(KnownDitherings.Stucki);

				// If not in raster format, rotate and flip the image
				if (!rasterFormat)
				{
					img.Rotate(RotateMode.Rotate90).Flip(FlipMode.Horizontal);
				}
			});

			// Convert to a single bit pixel byte array
			return image.ToSingleBitPixelByteArray();
		}
		private static byte[] ToSingleBitPixelByteArray(this Image<Rgba32> image)
		{
			// Rounds the width up to a multiple of 8 before dividing: a width of 10 gives 16, so
			// each row takes 2 bytes and its spare bits stay zero.
			int widthBytes = (image.Width + 7) & ~7;
			widthBytes /= 8;

			byte[] values = new byte[widthBytes * image.Height];
			for (int y = 0; y < image.Height; y++)
			{
				var span = image.DangerousGetPixelRowMemory(y).Span;
				int rowOffset = (y * widthBytes);
				for (int x = 0; x < span.Length; x++)
				{
					if (span[x].IsBlack())
					{
						// Pixel x goes in byte x/8 of its row at bit 7 - x%8. For example, x = 9
						// sets 0x40 in the row's second byte.
						values[rowOffset + (x / 8)] |= (byte)(1 << (7 - x % 8));
					}
				}
			}
			return values;
		}

		private static bool IsBlack(this Rgba32 rgba)
		{
			return rgba.R == 0 && rgba.G == 0 && rgba.B == 0;
		}
	}
}
