/*
 * Complex numbers as real-then-imaginary field pairs, in double and float precision.
 */
namespace LorraRex
{
  public struct MKL_Complex16
  {
    public double real;
    public double imag;
  }

  public struct MKL_Complex8
  {
    public float real;
    public float imag;
  }
}
