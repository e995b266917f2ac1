using System;
using BrisaVo.SDK.Exceptions;
using ZENREVEX.Application.AppCore.Localization;

namespace ZENREVEX.Application.AppCore
{
    public static class MemoryController
    {
        private const long MEMORY_LIMIT = 1500L * 1024 * 1024;

        /// <summary>
        /// Throws once the managed heap passes the limit; the recorder calls it after each batch of
        /// frames, so the exception ends the recording.
        /// </summary>
        public static void CheckMemoryLimit()
        {
            if (GC.GetTotalMemory(false) > MEMORY_LIMIT)
            {
                throw new MexException(Lang.Message.MexReachedTheMemoryLimit);
            }
        }
    }
}
