// Stand-in for Emgu.CV.CvEnum: the OpenCV enumerations that the suite names, with OpenCV's own numbers so that
// each value passes straight through to OpenCvSharp. Where the code spells one member two ways, both names exist.
using System;

namespace Emgu.CV.CvEnum
{
    public enum DepthType { Default = -1, Cv8U = 0, Cv8S = 1, Cv16U = 2, Cv16S = 3, Cv32S = 4, Cv32F = 5, Cv64F = 6 }

    public enum StereoRectifyType { Default = 0, CalibZeroDisparity = 1024 }

    public enum ColorConversion
    {
        Bgra2Bgr = 1, Rgba2Rgb = 1, Bgr2Bgra = 0, Rgb2Rgba = 0, Bgr2Rgba = 2, Rgba2Bgr = 3, Bgr2Rgb = 4, Rgb2Bgr = 4,
        Bgra2Rgba = 5, Bgr2Gray = 6, Rgb2Gray = 7, Gray2Bgr = 8, Gray2Rgb = 8, Gray2Bgra = 9, Gray2Rgba = 9,
        Bgra2Gray = 10, Rgba2Gray = 11,
        BayerBg2Bgr = 46, BayerGb2Bgr = 47, BayerRg2Bgr = 48, BayerGr2Bgr = 49,
        BayerBg2Rgb = 48, BayerGb2Rgb = 49, BayerRg2Rgb = 46, BayerGr2Rgb = 47,
        BayerBg2Gray = 86, BayerGb2Gray = 87, BayerRg2Gray = 88, BayerGr2Gray = 89,
        BayerBg2BgrEa = 135, BayerGb2BgrEa = 136, BayerRg2BgrEa = 137, BayerGr2BgrEa = 138,
        BayerBg2RgbEa = 137, BayerGb2RgbEa = 138, BayerRg2RgbEa = 135, BayerGr2RgbEa = 136,
    }

    public enum BorderType { Constant = 0, Replicate = 1, Reflect = 2, Wrap = 3, Reflect101 = 4, Default = 4, Transparent = 5, Isolated = 16 }

    public enum AdaptiveThresholdType { MeanC = 0, GaussianC = 1 }

    [Flags]
    public enum ThresholdType { Binary = 0, BinaryInv = 1, Trunc = 2, ToZero = 3, ToZeroInv = 4, Mask = 7, Otsu = 8, Triangle = 16 }

    public enum ElementShape { Rectangle = 0, Cross = 1, Ellipse = 2 }

    /// <summary>The other name the code uses for the structuring element shape.</summary>
    public enum MorphShapes { Rectangle = 0, Cross = 1, Ellipse = 2 }

    public enum CmpType { Equal = 0, GreaterThan = 1, GreaterEqual = 2, LessThan = 3, LessEqual = 4, NotEqual = 5 }

    public enum FontFace { HersheySimplex = 0, HersheyPlain = 1, HersheyDuplex = 2, HersheyComplex = 3, HersheyTriplex = 4 }

    public enum ImreadModes { Unchanged = -1, Grayscale = 0, Color = 1, AnyDepth = 2, AnyColor = 4 }

    public enum Inter { Nearest = 0, Linear = 1, Cubic = 2, Area = 3, Lanczos4 = 4 }

    public enum LineType { Filled = -1, FourConnected = 4, EightConnected = 8, AntiAlias = 16 }

    [Flags]
    public enum LKFlowFlag { Default = 0, UseInitialFlow = 4, LkGetMinEigenvals = 8, LKGetMinEigenvals = 8, GetMinEigenvals = 8 }

    [Flags]
    public enum OpticalflowFarnebackFlag { Default = 0, UseInitialFlow = 4, FarnebackGaussian = 256 }

    public enum RobustEstimationAlgorithm { AllPoints = 0, LMEDS = 4, Ransac = 8 }

    [Flags]
    public enum Warp { Default = 0, FillOutliers = 8, InverseMap = 16 }

    [Flags]
    public enum AccessType { Read = 1 << 24, Write = 1 << 25, ReadWrite = 3 << 24, Mask = 3 << 24, Fast = 1 << 26 }

    [Flags]
    public enum CalibCbType { Default = 0, AdaptiveThresh = 1, NormalizeImage = 2, FilterQuads = 4, FastCheck = 8 }

    public enum RetrType { External = 0, List = 1, Ccomp = 2, Tree = 3 }

    public enum ChainApproxMethod { ChainCode = 0, ChainApproxNone = 1, ChainApproxSimple = 2, ChainApproxTc89L1 = 3, ChainApproxTc89Kcos = 4 }

    public enum DecompMethod { LU = 0, Svd = 1, Eig = 2, Cholesky = 3, QR = 4, Normal = 16 }

    public enum TemplateMatchingType { Sqdiff = 0, SqdiffNormed = 1, Ccorr = 2, CcorrNormed = 3, Ccoeff = 4, CcoeffNormed = 5 }

    [Flags]
    public enum TermCritType { Iter = 1, Eps = 2 }
}
