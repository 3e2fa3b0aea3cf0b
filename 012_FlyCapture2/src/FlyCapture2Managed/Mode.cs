/*
 * Modes 0 through 31, one member each; NumberOfModes is 32, which equals their count, so it can
 * serve as an exclusive upper bound when looping over modes.
 */
namespace FlyCapture2Managed
{
	public enum Mode
	{
		NumberOfModes = 32,
		Mode31 = 31,
		Mode30 = 30,
		Mode29 = 29,
		Mode28 = 28,
		Mode27 = 27,
		Mode26 = 26,
		Mode25 = 25,
		Mode24 = 24,
		Mode23 = 23,
		Mode22 = 22,
		Mode21 = 21,
		Mode20 = 20,
		Mode19 = 19,
		Mode18 = 18,
		Mode17 = 17,
		Mode16 = 16,
		Mode15 = 15,
		Mode14 = 14,
		Mode13 = 13,
		Mode12 = 12,
		Mode11 = 11,
		Mode10 = 10,
		Mode9 = 9,
		Mode8 = 8,
		Mode7 = 7,
		Mode6 = 6,
		Mode5 = 5,
		Mode4 = 4,
		Mode3 = 3,
		Mode2 = 2,
		Mode1 = 1,
		Mode0 = 0
	}
}
