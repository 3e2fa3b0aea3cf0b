/*
 * Tracks the mean brightness of grayscale frames over a sliding window and measures how far the
 * newest frame departs from it. AddFrame keeps the last numSamples levels and, once the window is
 * full, recomputes the current level, window average, percent difference and a deviation score.
 * GetLatestParameters reads these under the same lock, so frames may be added and results read
 * from different threads.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Emgu.CV;
using Emgu.CV.Structure;

namespace QUAVIREX.Calculations
{
    public class ROILightLevelEvaluator
    {
        // SETTINGS
        private readonly int _numSamples;

        // STATE
        private List<double> _listLightLevels;
        /// <summary>
        /// Pixel count used to turn the sum of pixel values into a mean. A frame of a different
        /// size gives a proportionally scaled level.
        /// </summary>
        private readonly double _numPix;
        private readonly object _lockObj;
        private double _currentLightLevel;
        private double _currentAvgLightLevel;
        private double _currentPercentDif;
        private double _currentNumStdDev;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="numSamples"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public ROILightLevelEvaluator(int numSamples, int width, int height)
        {
            _numSamples = numSamples;
            _listLightLevels = new List<double>();
            _numPix = width * height;

            _lockObj = new object();
        }

        /// <summary>
        /// Clear out arrays
        /// </summary>
        public void Reset()
        {
            lock (_lockObj)
            {
                _listLightLevels.Clear();
            }
        }

        /// <summary>
        /// Add a frame
        /// </summary>
        /// <param name="bitmap"></param>
        public void AddBitmapFrame(Bitmap bitmap)
        {
            AddFrame(bitmap.ToImage<Gray, byte>());
        }

        /// <summary>
        /// Add an image frame
        /// </summary>
        /// <param name="img"></param>
        public void AddFrame(Image<Gray, byte> img)
        {
            lock (_lockObj)
            {
                // Once the window is full, each new frame drops the oldest, so the list never
                // exceeds numSamples.
                if (_listLightLevels.Count >= _numSamples)
                {
                    _listLightLevels.RemoveAt(0);
                }

                // calc the latest light level directly from the input image
                double currentLightLevel = CvInvoke.Sum(img).V0 / _numPix;
                _listLightLevels.Add(currentLightLevel);

                // calc parameters if we have enough samples
                if (_listLightLevels.Count == _numSamples)
                {
                    //
                    // calculate the average
                    //
                    double sum = 0.0;
                    for (int i = 0; i < _numSamples; i++)
                    {
                        sum += _listLightLevels[i];
                    }
                    double avgLightLevel = sum / _numSamples;

                    //
                    // calculate the percent difference between this light level and the average of the N previous samples
                    //
                    double percentDif = (Math.Abs(currentLightLevel - avgLightLevel) / avgLightLevel) * 100.0;

                    //
                    // calculate the number of standard deviations from the mean
                    //
                    double sumPercentDif2 = 0.0;
                    double sumPercentDif = 0.0;
                    // Covers only the older numSamples - 1 entries and leaves out the newest one.
                    // The spread is the root mean square of their percent deviations, and the
                    // score is the distance of the current deviation from their mean, in units of
                    // that spread. With numSamples of 1, the divisions by zero give NaN.
                    for (int j = 0; j < _numSamples - 1; j++)
                    {
                        double sampleDif = (Math.Abs(_listLightLevels[j] - avgLightLevel) / avgLightLevel) * 100.0;
                        sumPercentDif2 += sampleDif * sampleDif;
                        sumPercentDif += sampleDif;
                    }
                    sumPercentDif /= _numSamples - 1;
                    double sampleStandardDeviation = Math.Sqrt(sumPercentDif2 / (_numSamples - 1));
                    double numStdDevFromMean = (float)Math.Abs((percentDif - sumPercentDif) / sampleStandardDeviation);

                    _currentLightLevel = currentLightLevel;
                    _currentAvgLightLevel = avgLightLevel;
                    _currentPercentDif = percentDif;
                    _currentNumStdDev = numStdDevFromMean;

                }
            }
        }

        /// <summary>
        /// Retrieve the most rncetly calculated parameters
        /// </summary>
        /// <param name="currentLightLevel"></param>
        /// <param name="currentAvgLightLevel"></param>
        /// <param name="currentPercentDif"></param>
        /// <param name="currentNumStdDev"></param>
        /// <returns></returns>
        public bool GetLatestParameters(out double currentLightLevel, out double currentAvgLightLevel, out double currentPercentDif, out double currentNumStdDev)
        {
            lock (_lockObj)
            {
                // True once the window is full, returning the values from the latest full-window
                // AddFrame. After Reset it returns false with zeros until numSamples frames arrive
                // again.
                if (_listLightLevels.Count >= _numSamples)
                {
                    currentLightLevel = _currentLightLevel;
                    currentAvgLightLevel = _currentAvgLightLevel;
                    currentPercentDif = _currentPercentDif;
                    currentNumStdDev = _currentNumStdDev;
                    return true;
                }
                else
                {
                    currentLightLevel = 0.0;
                    currentAvgLightLevel = 0.0;
                    currentPercentDif = 0.0;
                    currentNumStdDev = 0.0;
                    return false;
                }

            }
        }
    }
}
