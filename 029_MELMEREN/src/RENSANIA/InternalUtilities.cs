/*
 * Loads GDI+ images without image-data validation, falling back to the plain loaders when the
 * three-argument Image.FromStream overload cannot be bound. Each public method rejects a null
 * argument, calls a non-inlined private wrapper, and on MissingMethodException reports it as
 * nonfatal before retrying with the standard call.
 */
using System;
using System.IO;
using System.Drawing;
using MELMEREN.XUtility;

namespace RENSANIA
{
    class InternalUtilities
    {
        /// <summary>
        /// NoInlining keeps the overload reference inside this wrapper, so a missing method
        /// surfaces when the wrapper is compiled and can be caught by the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Image _FromStreamFast(Stream stream, bool useEmbededColorManagement)
        {
            // The final false turns off image-data validation.
            return Image.FromStream(stream, useEmbededColorManagement, false);
        }

        public static Image ImageFromStreamFast(Stream stream, bool useEmbededColorManagement)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            try
            {
                return _FromStreamFast(stream, useEmbededColorManagement);
            }
            catch (MissingMethodException err)
            {
                ErrorReportingLogger.ReportNonfatalException(err);
                return Image.FromStream(stream);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Image _FromFileFast(string stream, bool useEmbededColorManagement)
        {
            // FileShare.Read lets other readers open the file meanwhile.
            FileStream fs = new FileStream(stream, FileMode.Open, FileAccess.Read, FileShare.Read);
            return Image.FromStream(fs, useEmbededColorManagement, false);
        }

        public static Image ImageFromFileFast(string stream, bool useEmbededColorManagement)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            try
            {
                return _FromFileFast(stream, useEmbededColorManagement);
            }
            catch (MissingMethodException err)
            {
                ErrorReportingLogger.ReportNonfatalException(err);
                return Image.FromFile(stream);
            }
        }
    }
}
