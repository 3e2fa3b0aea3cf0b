/*
 * Couples image segmentation with a tensor motion map for one recording, so that detected objects
 * can be turned into motion-map measurements. The constructor picks a planar or person predictor,
 * keeps a single-channel copy of the display image and builds the motion map from the recording
 * properties. Segmenting an image also installs the union of the returned masks as the motion
 * map's calculation mask, so later measurements are limited to those objects. CalculateObjectData
 * and GetCompositeMeasurement read from the motion map and apply the same scaling that ObjectAlarm
 * uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Emgu.CV;
using Emgu.CV.Structure;
using QUAVIREX.Calculations.MotionMap;
using QUAVIREX.Common;
using QUAVIREX.Segmentation;
using enMeasurementType = QUAVIREX.AutoAssetAlarm.MeasurementType;
using System.Drawing;

namespace QUAVIREX.AutoAssetAlarm
{
  public class AutoAssetAlarm
  {
    private ImageAccess.RecordingProperties _recProps;
    private TensorMotionMapManaged _tmm;
    private SegmentationPredictor _segPredictor;
    private Emgu.CV.Mat _predictImage;
    private List<SegmentationResult> _segResults;

    /// <summary>
    /// When origDisplayBytes is given, it replaces the pixels of a Width×Height 8-bit greyscale
    /// image. That image is cloned into _predictImage, which the parameterless
    /// FindObjectSegmentations and the Image and Matrix properties read.
    /// </summary>
    public AutoAssetAlarm(byte[] origDisplayBytes, ImageAccess.RecordingProperties recProps, enObjectFindType findType, int numPasses = 0, int numFrames = 0, float minEigenValue = 0.0025f, float maxEigenRatio = 25)
    {
      if (findType == enObjectFindType.Planar)
        _segPredictor = SegmentationPredictor.Create(SegmentationPredictionType.Planar);
      else
        _segPredictor = SegmentationPredictor.Create(SegmentationPredictionType.Person);

      _segResults = new List<SegmentationResult>();
      _recProps = recProps;
      _predictImage = new Emgu.CV.Mat();
      Image<Gray, byte> cpImage = new Image<Gray, byte>((int)recProps.Width, (int)recProps.Height);

      if (origDisplayBytes != null)
      {
        cpImage.Bytes = origDisplayBytes;
      }

      _predictImage = cpImage.Mat.Clone();

      float distance;

      // Feet are converted to metres with 0.3048, so a distance of 10 feet is passed as 3.048. Any
      // other unit is passed unchanged.
      if (_recProps.DistanceUnits == enDistanceUnits.Feet)
          distance = 0.3048f * (float)_recProps.Distance;
        else
            distance = (float)_recProps.Distance;

      int maxFrames;
      // A positive numFrames caps the frames used; 0 or a negative value falls back to the
      // recording's total image count.
      if (numFrames > 0)
        maxFrames = numFrames;
      else
        maxFrames = (int)_recProps.TotalNumImages;

      _tmm = new(numPasses, maxFrames, (int)_recProps.Width, (int)_recProps.Height, (float)_recProps.Framerate, distance, 
                       (float)_recProps.FocalLength, (float)_recProps.PixelSize, 2.0f, 5, minEigenValue, maxEigenRatio);
    }

    /// <summary>
    /// Releases the motion map when the object is finalised; no other member here disposes it.
    /// </summary>
    ~AutoAssetAlarm()
    {
      _tmm?.Dispose();
    }

    public List<SegmentationResult> FindObjectSegmentations(float confidence = 0.6f, float IoU = 0.2f)
    {
      // Segments the stored display image and keeps the results in _segResults. The Bitmap and Mat
      // overloads do not update _segResults.
      if (_predictImage == null || _predictImage.IsEmpty || _predictImage.NumberOfChannels != 1)
        return new List<SegmentationResult>();

      _segResults = FindObjectSegmentations(_predictImage, confidence, IoU);
      
      return _segResults;
    }

    /// <summary>
    /// A bitmap that converts to more than one channel yields an empty list.
    /// </summary>
    public List<SegmentationResult> FindObjectSegmentations(Bitmap image, float confidence = 0.6f, float IoU = 0.2f)
    {
      Emgu.CV.Mat matImage = image.ToMat();
      return FindObjectSegmentations(matImage, confidence, IoU);
    }

    /// <summary>
    /// An empty or multi-channel image returns an empty list and leaves the calculation mask
    /// untouched. Otherwise the prediction results also replace the motion map's calculation mask.
    /// </summary>
    public List<SegmentationResult> FindObjectSegmentations(Mat imageMat, float confidence = 0.6f, float IoU = 0.2f)
    {
      if (imageMat.IsEmpty || imageMat.NumberOfChannels != 1)
        return new List<SegmentationResult>();

      var results = _segPredictor.Predict(imageMat, confidence, IoU);
      LoadObjectSegmentations(results);

      return results;
    }

    /// <summary>
    /// An empty result list resets the calculation mask to cover the whole image.
    /// </summary>
    public void LoadObjectSegmentations(List<SegmentationResult> segResults)
    {
      List<Bitmap> bmpMasks = new List<Bitmap>();
      foreach (SegmentationResult seg in segResults)
      {
        bmpMasks.Add(seg.Mask);
      }

      SetCalculationMask(bmpMasks);
    }

    public List<string> Labels { get { return _segPredictor.Labels; } }
      
    /// <summary>
    /// Image and Matrix return clones, so callers cannot alter the stored display image.
    /// </summary>
    public Bitmap Image { get { return _predictImage.Clone().ToBitmap(); } }

    public Mat Matrix { get { return _predictImage.Clone(); } }
    public List<SegmentationResult> SegmentationResults { get { return _segResults; } }

    public TensorMotionMapManaged Map { get { return _tmm; } }
    public ImageAccess.RecordingProperties RecProps { get { return _recProps; } }

    /// <summary>
    /// Draw the segmentation mask onto an RGB image.
    /// </summary>
    /// <param name="input">RGB image</param>
    /// <param name="mask">greyscale mask image</param>
    /// <returns>image with mask drawn on the image</returns>
    public Bitmap DrawSegmentation(Bitmap input, Bitmap mask, SegmentationStyle style)
    {
      Mat drawMask = SegmentationPredictor.BitmapToMatMask(mask);
      return SegmentationPredictor.DrawSegmentation(input.ToMat(), drawMask, style).ToBitmap();
    }

    public Bitmap DrawBoundingBox(Bitmap input, SegmentationResult result, SegmentationStyle style)
    {
      return SegmentationPredictor.DrawBoundingBox(input.ToMat(), result, style).ToBitmap();
    }

    /// <summary>
    /// Creates an 8-bit single-channel mask sized to the first mask and ORs every mask into it, so
    /// a pixel is included when any object covers it. All masks must convert to that size for
    /// BitwiseOr. With no masks, a mask filled with 1 and sized to the display image is used
    /// instead.
    /// </summary>
    public void SetCalculationMask(List<Bitmap> masks)
    {
      if (masks.Count > 0)
      {
        Mat calculationMask = new Emgu.CV.Mat(SegmentationPredictor.BitmapToMatMask(masks[0]).Size, Emgu.CV.CvEnum.DepthType.Cv8U, 1);
        calculationMask.SetTo(new Emgu.CV.Structure.MCvScalar(0));

        foreach (var bmp in masks)
        {
          Mat newMask = SegmentationPredictor.BitmapToMatMask(bmp);
          Emgu.CV.CvInvoke.BitwiseOr(calculationMask, newMask, calculationMask);
        }

        _tmm.SetCalculationMask(calculationMask);
      }
      else
      {
        Mat calcMask = new Emgu.CV.Mat(_predictImage.Size, Emgu.CV.CvEnum.DepthType.Cv8U, 1);
        calcMask.SetTo(new Emgu.CV.Structure.MCvScalar(1));
        _tmm.SetCalculationMask(calcMask);
      }
    }

    public float[] CalculateObjectData(AlarmMeasurement meas, System.Drawing.Bitmap objectMask)
    {
      Mat matMask = SegmentationPredictor.BitmapToMatMask(objectMask);
      float alarmScalar = 1;

      // Piping calculations return no data here; ObjectAlarm evaluates them from the spectrum.
      if (meas.Calculation == enCalculationType.PipingEI3160)
        return new float[0];

      // SpectrumOverall reads the composite overall map, and every other calculation reads Map.
      // Map types ordered before CompositeOverall halve RMS results, and CompositeOverall
      // multiplies by √2, so an overall value of 0.50 becomes 0.707.
      TensorMotionMapManaged.CompositeMapType mapType = (meas.Calculation == enCalculationType.SpectrumOverall) ? TensorMotionMapManaged.CompositeMapType.CompositeOverall : 
                                                                                                                  TensorMotionMapManaged.CompositeMapType.Map;

      if (mapType < TensorMotionMapManaged.CompositeMapType.CompositeOverall)
      {
        if (meas.Measurement == enMeasurementType.RMS)
          alarmScalar /= 2;
      }
      else if (mapType == TensorMotionMapManaged.CompositeMapType.CompositeOverall)
      {
        alarmScalar *= (float)Math.Sqrt(2);
      }

      TensorMotionMapManaged.MapDataPreFilter preFilter;
      switch (meas.SpatialFilter)
      {
        case SpatialFilteringType.None:
          preFilter = TensorMotionMapManaged.MapDataPreFilter.PreFilterNone;
          break;
        case SpatialFilteringType.Median:
          preFilter = TensorMotionMapManaged.MapDataPreFilter.PreFilterMedian;
          break;
        case SpatialFilteringType.Gaussian:
          preFilter = TensorMotionMapManaged.MapDataPreFilter.PreFilterGaussian;
          break;
        default:
          preFilter = TensorMotionMapManaged.MapDataPreFilter.PreFilterNone;
          break;

      }

      // The buffer is sized to the motion map's maximum count. Only the first numValues entries
      // are scaled and copied out, and a non-positive count gives an empty array.
      float[] tmmValues = new float[_tmm.MaxMeasurements()];
      int numValues = _tmm.CompositeMeasurements(tmmValues, mapType, (uint)meas.Measurement, (uint)meas.Direction, matMask, preFilter, (uint)meas.SpatialFilterKernel, meas.SpectraStartBin, meas.SpectraEndBin);
      if (numValues > 0)
        return tmmValues.Take(numValues).Select(x => x * alarmScalar).ToArray();

      return new float[0];
    }

    /// <summary>
    /// Applies CalculateObjectData's scaling to a single composite measurement, and returns -1 when
    /// no motion map exists.
    /// </summary>
    public float GetCompositeMeasurement(TensorMotionMapManaged.CompositeMapType mapType, uint measType, uint direction, float tickRelative, Emgu.CV.Mat? inclusion, int overallStart, int overallEnd)
    {
      if (_tmm != null)
      {
        float measurement = _tmm.CompositeMeasurement(mapType, measType, direction, tickRelative, inclusion, overallStart, overallEnd);

        if (mapType < TensorMotionMapManaged.CompositeMapType.CompositeOverall)
        {
          if (measType == (uint)enMeasurementType.RMS)
            measurement /= 2;
        }
        else if (mapType == TensorMotionMapManaged.CompositeMapType.CompositeOverall)
        {
          measurement *= (float)Math.Sqrt(2);
        }

        return measurement;
      }

      return (-1);
    }
  }
}
