using ImageAccess;
using LorraRex.Convert;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;

using Emgu.CV;
using Emgu.CV.Structure;
using System.Windows.Forms;

namespace RecordingViewer
{
	/// <summary>
	/// Evens out frame-to-frame brightness by shifting every frame to the overall mean level, then
	/// shows the original and corrected frames one pair at a time.
	/// </summary>
	public class Flicker
	{

		/// <summary>
		/// Writes to &lt;name&gt;_flk.quavirex next to the input, replacing it along with any _flk
		/// folder. The name must contain ".quavirex", otherwise IndexOf returns -1 and Substring throws.
		/// </summary>
		public unsafe static void RemoveFlicker(RecordingProperties recProps, string originalFilename, ImageFileAccess imageFileAccess_In, ImageFileAccess imageFileAccess_Out)
		{
			var recordingPath = Path.GetDirectoryName(originalFilename);
			int ip = originalFilename.IndexOf(".quavirex");
			var filename = originalFilename.Substring(0, ip);
			var outfile = filename + "_flk.quavirex";
			var indivFilesFolder = Path.Combine(recordingPath, filename + "_flk");

			if (File.Exists(outfile))
			{
				File.Delete(outfile);
			}
			if (Directory.Exists(indivFilesFolder))
			{
				Directory.Delete(indivFilesFolder, true);
			}


			// read all frames first to determine the average light level of each frame
			Emgu.CV.Structure.Gray[] avgLightLevels = new Emgu.CV.Structure.Gray[recProps.TotalNumImages];
			// The output file is created before the frames are read. Its frames are added 12-bit
			// packed, so its header says 12-bit whatever the source.
			imageFileAccess_Out.InitializeImageFile(outfile, new RecordingProperties(recProps) { ImageFormat = QUAVIREX.Common.enImageFormat.TwelveBit }, false);
			imageFileAccess_In.SetMutextTimeout(10000);

			Parallel.For(0, (int)recProps.TotalNumImages, (long idx, ParallelLoopState loopState) =>
			{
				byte[] imageBytes;
				DateTime timestamp;
				ushort[] imageWords;
				imageFileAccess_In.ReadImage((UInt32)idx, recProps, out timestamp, out imageWords, true, out imageBytes, false);
				Image<Gray, ushort> im;
				unsafe
				{
					fixed (ushort* ptr = imageWords)
					{
						var p = (System.IntPtr)ptr;
						// Stride is Width*2 because each pixel is a 16-bit word. The image is
						// copied while the array is pinned, so it owns its own pixel data.
						im = new Image<Gray, ushort>((int)recProps.Width, (int)recProps.Height, (int)(recProps.Width * 2), p).Copy();
					}
				}
				var avgGray1 = im.GetAverage();
				avgLightLevels[(int)idx] = avgGray1;
			});
			imageFileAccess_In.RestoreMutexTimeout();

			// determine mean intensity of average frame
			double totTmp = 0;
			for (int i = 0; i < avgLightLevels.Length; i++)
			{
				totTmp += avgLightLevels[i].Intensity;
			}
			// Mean of the per-frame means is the target level that every frame is shifted to.
			var meanVal = totTmp / avgLightLevels.Length;

			var tmpMat2 = new Emgu.CV.Mat((int)recProps.Height, (int)recProps.Width, Emgu.CV.CvEnum.DepthType.Cv64F, 1);


			// read the data (file already open) and save the flicker reduced file to outfile
			for (uint i = 0; i < recProps.TotalNumImages; i++)
			{
				byte[] imageBytes;
				DateTime timestamp;
				ushort[] imageWords;
				imageFileAccess_In.ReadImage(i, recProps, out timestamp, out imageWords, true, out imageBytes, false);

				Image<Gray, ushort> im;
				unsafe
				{
					fixed (ushort* ptr = imageWords)
					{
						var p = (IntPtr)ptr;
						im = new Image<Gray, ushort>((int)recProps.Width, (int)recProps.Height, (int)(recProps.Width * 2), p).Copy();
					}
				}

				// determine the light level mean value  (value maybe temporary)
				var avgGray2 = im.GetAverage();

				// calc the difference between the mean total frame and the average of the frame
				var diff = meanVal - avgGray2.Intensity;


				// set each pixel in the flicker matrix mat2 to the difference between the mean total frame and the average of the frame
				tmpMat2.SetTo(new Emgu.CV.Structure.MCvScalar(diff));
				// Rows and columns are passed to this Mat in Width, Height order, unlike tmpMat2;
				// ConvertTo reallocates it to the source size.
				var tmpMat1 = new Emgu.CV.Mat(im.Mat, new Rectangle(new Point(0, 0), im.Size));
				var mat1 = new Emgu.CV.Mat((int)recProps.Width, (int)recProps.Height, Emgu.CV.CvEnum.DepthType.Cv64F, 1);
				tmpMat1.ConvertTo(mat1, Emgu.CV.CvEnum.DepthType.Cv64F);

				// increase the original image by that difference
				var mat3 = new Emgu.CV.Mat((int)recProps.Height, (int)recProps.Width, Emgu.CV.CvEnum.DepthType.Cv64F, 1);
				try
				{
					// The per-frame offset is added in 64-bit float, so negative results do not
					// wrap. They saturate to 0 when converted back to 16 bits.
					Emgu.CV.CvInvoke.Add(mat1, tmpMat2, mat3, null, Emgu.CV.CvEnum.DepthType.Default);
				}
				catch (Exception ex)
				{
					ex.ToString();
				}

				var mat4 = new Emgu.CV.Mat((int)recProps.Width, (int)recProps.Height, Emgu.CV.CvEnum.DepthType.Cv16U, 1);
				mat3.ConvertTo(mat4, Emgu.CV.CvEnum.DepthType.Cv16U);


				var outWords = new ushort[recProps.Width * recProps.Height];
				mat4.CopyTo(outWords);

				// filter saturate
				for (int j = 0; j < outWords.Length; j++)
				{
					// Clamped back to the 12-bit maximum before packing.
					if (outWords[j] > 4095)
					{
						outWords[j] = 4095;
					}
				}

				// The original timestamp is kept so the corrected file lines up frame for frame.
				QUAVIREX_Image im2 = new QUAVIREX_Image(ConvertImageData.ConvertWordsSixteenToBytesTwelve(recProps.Width, recProps.Height, outWords), i, timestamp);

				imageFileAccess_Out.AddImage(im2, false);
			}

			imageFileAccess_Out.UpdateAndCloseImageFile(recProps.TotalNumImages);
			// get the new flicker compensated file
			imageFileAccess_Out.OpenImageFile(outfile, out RecordingProperties recPropsOut);


			//now calculate the new mean from the corrected file
			var meanVals = new Gray[recProps.TotalNumImages];
			for (uint i = 0; i < recProps.TotalNumImages; i++)
			{
				byte[] imageBytes;
				DateTime timestamp;
				ushort[] imageWords;
				imageFileAccess_Out.ReadImage(i, recPropsOut, out timestamp, out imageWords, true, out imageBytes, false);

				Image<Gray, ushort> im;
				unsafe
				{
					fixed (ushort* ptr = imageWords)
					{
						var p = (System.IntPtr)ptr;
						im = new Image<Gray, ushort>((int)recProps.Width, (int)recProps.Height, (int)(recProps.Width * 2), p).Copy();
					}
				}
				var avgGray = im.GetAverage();
				meanVals[i] = avgGray;
			}

			var meanDiffsNew = new double[recProps.TotalNumImages];
			var meanDiffsOrig = new double[recProps.TotalNumImages];

			// now compare the new and the original to determine the quality of the correction
			for (int i = 0; i < recProps.TotalNumImages; i++)
			{
				// Offsets of the corrected and original frames from the target mean. They are
				// computed here but not used further below.
				meanDiffsNew[i] = meanVals[i].Intensity - meanVal;
				meanDiffsOrig[i] = avgLightLevels[i].Intensity - meanVal;
			}

			var fc = new FlickerCompare();
			// One comparison dialog per frame; Cancel stops the review, but the file has already
			// been written.
			for (uint n = 0; n < recProps.TotalNumImages; n++)
			{
				DateTime timestamp;
				Bitmap origBmp;
				imageFileAccess_In.ReadImage(n, recProps, true, out timestamp, out origBmp, false);

				Bitmap newBmp;
				imageFileAccess_Out.ReadImage(n, recPropsOut, true, out timestamp, out newBmp, false);

				fc.SetImages(origBmp, newBmp);
				var result = fc.ShowDialog();
				if (result == System.Windows.Forms.DialogResult.Cancel)
				{
					break;
				}
			}
			MessageBox.Show("Flicker reduction complete.");

		}
	}
}
