/*
 * Hands out increasing integer ids starting at 1.
 */
namespace BrisaVo.App.Tools
{
    public static class ModelIdGenerator
    {
        static int lastId = 0;
        /// <summary>
        /// The type argument does not affect the result; one counter serves all types.
        /// </summary>
        public static int Generate<T>()
        {
            return ++lastId;
        }
    }
}
