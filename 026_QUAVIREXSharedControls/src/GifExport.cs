using System;
using System.Collections.Generic;
using System.IO;
using LorraRex;
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Writes the export frames (32-bit BGRA, the export size wide and high) into an animated
    /// GIF89a file: one fixed 256-colour palette (a 6x6x6 colour cube plus 40 greys), one image
    /// per frame, LZW coded, looping. A GIF frame lasts a whole number of 1/100 s, so the exporter
    /// may play fewer frames per second than asked; it then steps further through the recording
    /// (GifFrameDelta) and writes fewer frames (GifExpectedFrames).
    /// </summary>
    public class GifExport
    {
        #region local vars

        private const int MIN_DELAY_CS = 2;     // players slow down shorter frame times

        private QUAVIREX_log _logger;
        private FileStream _file;
        private int _width;
        private int _height;
        private int _delayCs;
        private byte[] _palette;
        private byte[] _colorLookup;            // 5 bits per channel -> palette index

        #endregion

        public GifExport(QUAVIREX_log logger)
        {
            _logger = logger;
        }

        #region Properties

        public uint GifExpectedFrames { get; private set; }

        public double GifFrameDelta { get; private set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Opens the file and writes the header. 0 on success, 1 when the file cannot be written.
        /// </summary>
        public byte InitializeExport(string exportFile, double exportSpeed, uint expectedFrames, enExportVideoBitrate exportVideoBitrate, enExportVideoSize exportVideoSize, double frameDelta)
        {
            switch (exportVideoSize)
            {
                case enExportVideoSize.Hd1080: _width = 1920; _height = 1080; break;
                case enExportVideoSize.Hd720: _width = 1280; _height = 720; break;
                default: _width = 640; _height = 360; break;
            }

            _delayCs = Math.Max(MIN_DELAY_CS, (int)Math.Round(100.0 / exportSpeed));
            double gifSpeed = 100.0 / _delayCs;
            GifFrameDelta = gifSpeed < exportSpeed ? frameDelta * exportSpeed / gifSpeed : frameDelta;
            GifExpectedFrames = (uint)(expectedFrames * frameDelta / GifFrameDelta);

            BuildPalette();
            try
            {
                _file = new FileStream(exportFile, FileMode.Create, FileAccess.Write);
                BinaryWriter bw = new BinaryWriter(_file);
                bw.Write(new byte[] { (byte)'G', (byte)'I', (byte)'F', (byte)'8', (byte)'9', (byte)'a' });
                bw.Write((ushort)_width);
                bw.Write((ushort)_height);
                bw.Write((byte)0xF7);       // global colour table of 256 entries
                bw.Write((byte)0);
                bw.Write((byte)0);
                bw.Write(_palette);
                // NETSCAPE2.0 application extension: loop for ever
                bw.Write(new byte[] { 0x21, 0xFF, 0x0B });
                bw.Write(System.Text.Encoding.ASCII.GetBytes("NETSCAPE2.0"));
                bw.Write(new byte[] { 0x03, 0x01, 0x00, 0x00, 0x00 });
                bw.Flush();
            }
            catch (Exception ex)
            {
                _logger?.WriteDebug("GifExport.InitializeExport: " + ex.Message);
                _file = null;
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Adds one BGRA frame. 0 on success, 1 on failure.
        /// </summary>
        public int AddFrame(byte[] frameBgra)
        {
            if (_file == null || frameBgra == null || frameBgra.Length < _width * _height * 4)
            {
                return 1;
            }
            try
            {
                byte[] indices = new byte[_width * _height];
                for (int p = 0, i = 0; p < indices.Length; ++p, i += 4)
                {
                    indices[p] = _colorLookup[((frameBgra[i + 2] >> 3) << 10) | ((frameBgra[i + 1] >> 3) << 5) | (frameBgra[i] >> 3)];
                }

                BinaryWriter bw = new BinaryWriter(_file);
                // graphic control extension: frame time
                bw.Write(new byte[] { 0x21, 0xF9, 0x04, 0x00 });
                bw.Write((ushort)_delayCs);
                bw.Write(new byte[] { 0x00, 0x00 });
                // image descriptor
                bw.Write((byte)0x2C);
                bw.Write((ushort)0);
                bw.Write((ushort)0);
                bw.Write((ushort)_width);
                bw.Write((ushort)_height);
                bw.Write((byte)0);
                bw.Write((byte)8);          // LZW minimum code size
                WriteSubBlocks(bw, LzwEncode(indices));
                bw.Write((byte)0);
                bw.Flush();
            }
            catch (Exception ex)
            {
                _logger?.WriteDebug("GifExport.AddFrame: " + ex.Message);
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Writes the trailer and closes the file.
        /// </summary>
        public void FinalizeExport()
        {
            if (_file != null)
            {
                _file.WriteByte(0x3B);
                _file.Close();
                _file = null;
            }
        }

        #endregion

        #region private methods

        private void BuildPalette()
        {
            _palette = new byte[256 * 3];
            int n = 0;
            for (int r = 0; r < 6; ++r)
                for (int g = 0; g < 6; ++g)
                    for (int b = 0; b < 6; ++b, ++n)
                    {
                        _palette[n * 3] = (byte)(r * 51);
                        _palette[n * 3 + 1] = (byte)(g * 51);
                        _palette[n * 3 + 2] = (byte)(b * 51);
                    }
            for (int k = 0; n < 256; ++k, ++n)
            {
                byte grey = (byte)((k + 1) * 255 / 41);
                _palette[n * 3] = _palette[n * 3 + 1] = _palette[n * 3 + 2] = grey;
            }

            _colorLookup = new byte[32 * 32 * 32];
            for (int key = 0; key < _colorLookup.Length; ++key)
            {
                int r = ((key >> 10) << 3) + 4, g = (((key >> 5) & 31) << 3) + 4, b = ((key & 31) << 3) + 4;
                int best = 0, bestDist = int.MaxValue;
                for (int c = 0; c < 256; ++c)
                {
                    int dr = r - _palette[c * 3], dg = g - _palette[c * 3 + 1], db = b - _palette[c * 3 + 2];
                    int dist = dr * dr + dg * dg + db * db;
                    if (dist < bestDist) { bestDist = dist; best = c; }
                }
                _colorLookup[key] = (byte)best;
            }
        }

        /// <summary>
        /// GIF variable-length LZW of 8-bit indices (codes packed least significant bit first).
        /// </summary>
        private static List<byte> LzwEncode(byte[] indices)
        {
            const int clearCode = 256, endCode = 257;
            List<byte> output = new List<byte>();
            Dictionary<int, int> table = new Dictionary<int, int>();
            int codeSize = 9, nextCode = 258, bitBuffer = 0, bitCount = 0;

            void Emit(int code)
            {
                bitBuffer |= code << bitCount;
                bitCount += codeSize;
                while (bitCount >= 8)
                {
                    output.Add((byte)bitBuffer);
                    bitBuffer >>= 8;
                    bitCount -= 8;
                }
            }

            Emit(clearCode);
            int prefix = indices[0];
            for (int i = 1; i < indices.Length; ++i)
            {
                int key = (prefix << 8) | indices[i];
                if (table.TryGetValue(key, out int code))
                {
                    prefix = code;
                    continue;
                }
                Emit(prefix);
                if (nextCode < 4096)
                {
                    table[key] = nextCode++;
                    if (nextCode > (1 << codeSize) && codeSize < 12)
                    {
                        ++codeSize;
                    }
                }
                else
                {
                    Emit(clearCode);
                    table.Clear();
                    codeSize = 9;
                    nextCode = 258;
                }
                prefix = indices[i];
            }
            Emit(prefix);
            Emit(endCode);
            if (bitCount > 0)
            {
                output.Add((byte)bitBuffer);
            }
            return output;
        }

        private static void WriteSubBlocks(BinaryWriter bw, List<byte> data)
        {
            byte[] bytes = data.ToArray();
            for (int pos = 0; pos < bytes.Length; pos += 255)
            {
                int len = Math.Min(255, bytes.Length - pos);
                bw.Write((byte)len);
                bw.Write(bytes, pos, len);
            }
        }

        #endregion
    }
}
