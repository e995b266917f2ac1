// Stand-in for the device maker's SDK: the lines of a text reader, up to its end.
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace BrisaVo.SDK.Tools
{
    public class FileEnumerable : IEnumerable<string>
    {
        private readonly StreamReader _reader;

        public FileEnumerable(StreamReader reader)
        {
            _reader = reader;
        }

        public IEnumerator<string> GetEnumerator()
        {
            string line;
            while ((line = _reader.ReadLine()) != null)
            {
                yield return line;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
