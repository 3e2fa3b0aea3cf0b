// Stand-in for ScottPlot 4's ScottPlot.Renderable.Axis: one edge of the data area (bottom, top, left or
// right) with its frame line, its ticks and tick labels (automatic or set by hand), its grid lines and
// its label. Minor log ticks put log-spaced minor ticks between major ticks one decade apart.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace ScottPlot.Renderable
{
    public class Axis
    {
        internal readonly bool IsHorizontal;
        internal string Label;
        internal bool TicksVisible;
        internal bool LineVisible = true;
        internal bool MajorGridVisible;
        internal Color MajorGridColor = Color.FromArgb(239, 239, 239);
        internal bool MinorGridVisible;
        internal Color MinorGridColor = Color.FromArgb(247, 247, 247);
        private bool _minorLog;
        private bool _roundMajorTicks;
        private int _minorTickCount;
        private double[] _manualPositions;
        private string[] _manualLabels;

        internal Axis(bool isHorizontal, bool isPrimary)
        {
            IsHorizontal = isHorizontal;
            TicksVisible = isPrimary;
            MajorGridVisible = isPrimary;
        }

        public void Ticks(bool enable)
        {
            TicksVisible = enable;
        }

        public void Line(bool enable)
        {
            LineVisible = enable;
        }

        /// <summary>
        /// Minor ticks between major ticks at log10(1 + 9 k / minorTickCount) of the major spacing, so
        /// 9 minor ticks fall on 2..9 of a decade. With roundMajorTicks, automatic major ticks fall on whole numbers.
        /// </summary>
        public void MinorLogScale(bool enable, bool roundMajorTicks, int minorTickCount)
        {
            _minorLog = enable;
            _roundMajorTicks = roundMajorTicks;
            _minorTickCount = minorTickCount;
        }

        public void MajorGrid(bool enable, Color color)
        {
            MajorGridVisible = enable;
            MajorGridColor = color;
        }

        public void MinorGrid(bool enable, Color color)
        {
            MinorGridVisible = enable;
            MinorGridColor = color;
        }

        internal void SetManualTicks(double[] positions, string[] labels)
        {
            _manualPositions = positions;
            _manualLabels = labels;
        }

        /// <summary>Major tick positions and labels inside min..max; automatic ones about every 80 (x) or 40 (y) pixels.</summary>
        internal (double[] positions, string[] labels) GetMajorTicks(double min, double max, float pixelLength)
        {
            if (_manualPositions != null)
            {
                List<double> positions = new List<double>();
                List<string> labels = new List<string>();
                for (int i = 0; i < _manualPositions.Length; i++)
                {
                    if (_manualPositions[i] >= min && _manualPositions[i] <= max)
                    {
                        positions.Add(_manualPositions[i]);
                        labels.Add(_manualLabels[i]);
                    }
                }
                return (positions.ToArray(), labels.ToArray());
            }

            double step = GetAutomaticStep(min, max, pixelLength);
            List<double> auto = new List<double>();
            for (double v = Math.Ceiling(min / step) * step; v <= max; v += step)
            {
                auto.Add(Math.Round(v / step) * step);
            }
            return (auto.ToArray(), auto.Select(v => v.ToString("G6")).ToArray());
        }

        /// <summary>Minor tick positions inside min..max (none unless minor log ticks are on).</summary>
        internal double[] GetMinorTicks(double min, double max, float pixelLength)
        {
            List<double> minor = new List<double>();
            if (!_minorLog || _minorTickCount < 2)
            {
                return minor.ToArray();
            }

            double[] majors = _manualPositions != null ? _manualPositions.OrderBy(v => v).ToArray() : GetMajorTicks(min, max, pixelLength).positions;
            if (majors.Length == 0)
            {
                return minor.ToArray();
            }

            double spacing = majors.Length > 1 ? majors[1] - majors[0] : 1;
            // Majors are extended by one spacing on each side, so that the minor ticks reach both ends of the axis.
            List<double> starts = new List<double>(majors);
            for (double v = majors[0] - spacing; v + spacing > min; v -= spacing)
            {
                starts.Insert(0, v);
            }
            for (double v = majors[majors.Length - 1]; v < max; v += spacing)
            {
                starts.Add(v);
            }

            foreach (double start in starts.Distinct())
            {
                for (int k = 1; k < _minorTickCount; k++)
                {
                    double v = start + Math.Log10(1 + 9.0 * k / _minorTickCount) * spacing;
                    if (v >= min && v <= max)
                    {
                        minor.Add(v);
                    }
                }
            }
            return minor.ToArray();
        }

        private double GetAutomaticStep(double min, double max, float pixelLength)
        {
            double target = Math.Max(2, pixelLength / (IsHorizontal ? 80 : 40));
            double raw = (max - min) / target;
            double magnitude = Math.Pow(10, Math.Floor(Math.Log10(raw)));
            double normal = raw / magnitude;
            double step = (normal < 1.5 ? 1 : normal < 3 ? 2 : normal < 7 ? 5 : 10) * magnitude;
            if (_minorLog && _roundMajorTicks)
            {
                step = Math.Max(1, Math.Round(step));
            }
            return step;
        }
    }
}
