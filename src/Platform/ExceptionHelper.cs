using System;

namespace IS.DaldeNia.Platform.Common
{
    public static class ExceptionHelper
    {
        /// <summary>
        /// The messages of the exception and all its inner exceptions, one a line.
        /// </summary>
        public static string GetFullMessage(Exception ex)
        {
            string result = ex.Message;
            for (var inner = ex.InnerException; inner != null; inner = inner.InnerException)
                result += Environment.NewLine + inner.Message;
            return result;
        }
    }
}
