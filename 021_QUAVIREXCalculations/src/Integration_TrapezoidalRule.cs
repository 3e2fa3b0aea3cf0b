/*
 * Numerically integrates a uniformly sampled signal. cumtrapz computes the trapezoid area between
 * each pair of neighbouring samples, and cumsum accumulates these areas into a running integral.
 * detrend_IP then subtracts the least-squares straight line from that integral in place, so the
 * result keeps neither a constant offset nor a linear drift. Integrate is the public entry point
 * and passes straight through to cumtrapz.
 */
namespace QUAVIREX.Calculations
{
    public static class Integration_TrapezoidalRule
    {
        private static void detrend_IP(ref float[] y, int m)
        {
            int     i;

            // The x values are the sample indices 0..m-1, so the fitted line is measured per
            // sample rather than in time units.
            double[]  x = new double[m];

            for (i = 0; i < m; i++)
            {
                x[i] = i;
            }

            double x_bar    = 0;
            double y_bar    = 0;
            for (i = 0; i < m; i++)
            {
                x_bar       = x_bar + x[i];
                y_bar       = y_bar + y[i];
            }

            x_bar /= m;
            y_bar /= m;

            double xy_bar = 0;
            for (i = 0; i < m; i++)
            {
                xy_bar = xy_bar + x[i] * y[i];
            }

            // Uses the identities cov = mean(xy) - mean(x)mean(y) and var = mean(x²) - mean(x)²;
            // at least two samples are needed for var_x to be nonzero.
            double cov_xy   = xy_bar / m - x_bar * y_bar;
            xy_bar          = 0;

            for (i = 0; i < m; i++)
            {
                xy_bar      = xy_bar + x[i] * x[i];
            }

            double var_x    = xy_bar / m - x_bar * x_bar;
            double slope    = cov_xy / var_x;
            double yIntercept = -slope * x_bar + y_bar;

            for (i = 0; i < m; i++)
            {
                // Subtracting the fitted line at index i leaves the residuals, which have zero
                // mean and no linear trend.
                y[i]        = (float)(y[i] - ((slope * i) + yIntercept));
            }
        }

        private static float[] cumsum(float[] pDataIn, int num_elements)
        {
            float[] pDataOut = new float[num_elements];

            // The running sum is kept in double so rounding does not build up over long float
            // inputs.
            double sum = 0;
            for (int i = 0; i < num_elements; i++)
            {
                sum = sum + pDataIn[i];
                pDataOut[i] = (float)sum;
            }

            return pDataOut;
        }

        private static float[] cumtrapz(float[] pDataIn, int num_samples, double dt, double scaleFactor)
        {
            float[] result = new float[num_samples];

            result[0]       = 0;
            for (int i = 1; i < num_samples; i++)
            {
                // Each entry is the area of one interval, scale·dt·(previous + current)/2; entry 0
                // stays 0 because no interval ends there.
                result[i]       = (float)(scaleFactor * dt) * (pDataIn[i - 1] + pDataIn[i]) / 2.0F;
            }

            float[] sum     = cumsum(result, num_samples);// Accumulation function

            detrend_IP(ref sum, num_samples);
            return sum;
        }

        public static float[] Integrate(float[] pDataIn, int numSamples, double dt, double scaleFactor = 1.0)
        {
            // numSamples must not exceed the input length, and at least two samples are needed for
            // a meaningful detrend.
            return cumtrapz(pDataIn, numSamples, dt, scaleFactor);
        }
    }
}
