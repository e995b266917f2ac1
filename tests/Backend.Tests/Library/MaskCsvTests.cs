/*
 * Round-trips masks through CustomMaskSerializer's CSV form, checks that an empty list writes
 * nothing, and checks that a file whose header is not a mask file is refused.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using BrisaVo.App.Masks;
using BrisaVo.App.Serialization;
using Xunit;

namespace Backend.Tests.Library
{
    public class MaskCsvTests
    {
        [Fact]
        public void MasksSavedAsCsvLoadBack()
        {
            var size = new Size(3, 2);
            var sensel = DrawnMask.CreateSenselMask(size, new Point(2, 1));
            // A non-opaque colour and Shaded false make the round trip prove that alpha and the
            // flag survive, not just defaults.
            var drawn = new DrawnMask(size, Color.FromArgb(10, 20, 30, 40), "Heel left") { Shaded = false };
            drawn.Set(0, 0, true);
            var file = Path.GetTempFileName();
            var serializer = new CustomMaskSerializer();

            serializer.SerializeAndSave(new List<DrawnMask> { sensel, drawn }, file);
            var loaded = serializer.LoadAndDeserialize(file);
            File.Delete(file);

            Assert.Equal(2, loaded.Count);
            Assert.Equal(sensel, loaded[0]);
            Assert.Equal(drawn, loaded[1]);
            // Cells are compared with GetArray as well as through mask equality.
            Assert.Equal(sensel.GetArray(), loaded[0].GetArray());
            Assert.Equal(drawn.GetArray(), loaded[1].GetArray());
        }

        [Fact]
        public void NothingIsWrittenForNoMasks()
        {
            Assert.Empty(new CustomMaskSerializer().Serialize(new List<DrawnMask>()));
        }

        [Theory]
        [InlineData("FileType=Session,Version=1.0,Width=3,Height=2")]
        [InlineData("FileType")]
        public void LoaderRefusesAFileOfAnotherType(string firstLine)
        {
            // A header line, a blank line and a column row. Both a wrong FileType value and a bare
            // word without key-value pairs must be refused with the same message.
            var lines = new[] { firstLine, "", "Name,Active,Shaded,Color" };
            // Copying into a List enumerates the whole result inside the lambda, so errors raised
            // during enumeration are also caught.
            var e = Assert.ThrowsAny<Exception>(() => new List<DrawnMask>(new CustomMaskSerializer().Deserialize(lines)));
            Assert.Equal("Incorrect file format.", e.Message);
        }
    }
}
