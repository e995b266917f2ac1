/*
 * Runs the library's pieces in turn on one 4x4 size. Two masks go to a temp CSV file and are read
 * back. The first mask goes with the frame into the centre-of-gravity calculation. The same frame
 * is then zoomed into an 8x8 buffer and each zoomed value is mapped through the PaletteCal
 * palette.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using BrisaVo.App.Formulas;
using BrisaVo.App.Masks;
using BrisaVo.App.Serialization;
using BrisaVo.App.Settings;
using BrisaVo.App.Tools.Logs;
using BrisaVo.App.Visualization;
using BrisaVo.SDK.Models;

namespace LibraryExample
{
    /// <summary>
    /// Saves two masks as CSV and loads them back, finds the centre of gravity of a frame, zooms the
    /// frame and colours it through the palette, and writes a log line.
    /// </summary>
    internal class Program
    {
        private static void Main()
        {
            var size = new Size(4, 4);
            var masks = new List<DrawnMask>
            {
                DrawnMask.CreateFullFrameMask(size),
                DrawnMask.CreateSenselMask(size, new Point(2, 1))
            };
            // The file name is fixed, so every run writes and reloads the same temp file.
            var file = Path.Combine(Path.GetTempPath(), "example-masks.csv");
            var serializer = new CustomMaskSerializer();
            serializer.SerializeAndSave(masks, file);
            var loaded = serializer.LoadAndDeserialize(file);
            Console.WriteLine($"Masks saved to {file} and loaded back: {string.Join(", ", loaded.Select(x => x.Name))}");

            var frame = new Frame(size, DateTime.Now, 0) { Scale = 1, Units = BrisaVoDataUnits.Pressure };
            frame.Set(2, 1, 80);
            frame.Set(3, 1, 40);
            frame.Set(2, 2, 40);
            var cog = new CogCalculator().Calc(frame, masks[0], 0);
            Console.WriteLine($"Centre of gravity: {cog}");

            // The buffer holds 8 * 8 = 64 values, matching the width and height passed to zoom.
            // The loop below reads it back as 8 rows with a stride of 8, so all three must change
            // together.
            var zoomed = new int[8 * 8];
            Zoom.zoom(frame, zoomed, 8, 8, true, null);
            var palette = new SessionPlayerSettings().PaletteCal;
            Console.WriteLine("Frame zoomed to 8x8 and coloured (ARGB):");
            for (var y = 0; y < 8; y++)
            {
                // "X8" prints each ARGB value as eight hex digits, one per zoomed cell.
                Console.WriteLine(string.Join(" ", zoomed.Skip(y * 8).Take(8).Select(v => palette.getArgbColor(v).ToString("X8"))));
            }

            var logger = new Logger();
            logger.AddAppender(new ConsoleLogAppender(new ExceptionTranslator()));
            logger.Log("Example done.");
            logger.Close();
        }
    }
}
