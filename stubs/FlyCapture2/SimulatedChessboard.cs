// Part of the stand-in for the cameras behind FlyCapture2 (the simulated bus of SimulatedCameraBus.cs):
// with FLYCAP_SIM_CHESSBOARD=<columns>x<rows> in the environment (squares, e.g. 10x7) every camera's
// frame shows a calibration chessboard of that many squares, dark and light, centred on a light
// background and 8/10 of the frame at most, instead of the moving gradient. The levels are written
// in the frame's pixel format (8-bit, 12-bit packed as two pixels in three bytes, or each byte of a
// wider pixel).
using System;

namespace FlyCapture2Managed
{
    internal static class SimulatedChessboard
    {
        internal const string Variable = "FLYCAP_SIM_CHESSBOARD";
        private const int Dark = 0x10;
        private const int Light = 0xE0;

        // Draws the board into the frame at p (rows of stride bytes); false when no board is asked for.
        internal static unsafe bool Draw(byte* p, Format7ImageSettings geometry, uint stride)
        {
            string[] squares = (Environment.GetEnvironmentVariable(Variable) ?? "").Split('x');
            int cols, rows;
            if (squares.Length != 2 || !int.TryParse(squares[0], out cols) || !int.TryParse(squares[1], out rows) || cols < 2 || rows < 2)
            {
                return false;
            }
            int width = (int)geometry.width, height = (int)geometry.height;
            int square = Math.Min(width * 8 / 10 / cols, height * 8 / 10 / rows);
            int left = (width - square * cols) / 2, top = (height - square * rows) / 2;
            uint bits = SimulatedCamera.BitsPerPixel(geometry.pixelFormat);

            // The three kinds of line: background, and board lines whose first square is dark or light.
            byte[][] lines = new byte[3][];
            for (int kind = 0; kind < 3; kind++)
            {
                lines[kind] = new byte[stride];
                for (int x = 0; x < width; x++)
                {
                    bool onBoard = kind > 0 && x >= left && x < left + square * cols;
                    Put(lines[kind], x, bits, onBoard && ((x - left) / square + kind) % 2 == 1 ? Dark : Light);
                }
            }
            for (int y = 0; y < height; y++)
            {
                int kind = y >= top && y < top + square * rows ? 1 + (y - top) / square % 2 : 0;
                fixed (byte* line = lines[kind])
                {
                    Buffer.MemoryCopy(line, p + y * stride, stride, stride);
                }
            }
            return true;
        }

        private static void Put(byte[] line, int x, uint bits, int level)
        {
            if (bits == 12)
            {
                // byte 0 and 2 hold the upper 8 bits of the pair's pixels, byte 1 their lower 4 (here 0)
                line[x / 2 * 3 + (x % 2) * 2] = (byte)level;
                return;
            }
            int bytes = (int)Math.Max(1, bits / 8);
            for (int b = 0; b < bytes; b++)
            {
                line[x * bytes + b] = (byte)level;
            }
        }
    }
}
