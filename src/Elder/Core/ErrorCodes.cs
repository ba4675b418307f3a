/*
 * Builds the text of error messages for rendering and content failures. Every method fetches a
 * format string from App.Security.StringDecryptor.DecryptString2 by its own fixed numeric key and
 * passes it to string.Format. The methods share no state and can be called in any order. Methods
 * that take item insert it as the only format argument.
 */
namespace Elder.Core
{
    /// <summary>
    /// Each method uses a different key, so no two methods return the same format string.
    /// </summary>
    public static class ErrorCodes
    {
        /// <summary>
        /// GuruMeditation - http://en.wikipedia.org/wiki/Guru_Meditation
        /// </summary>
        public static string Guru_Meditation()
        {
            // No format arguments are supplied, so the fetched text must hold no placeholders; a
            // {0} in it would make string.Format throw FormatException.
            return string.Format(App.Security.StringDecryptor.DecryptString2(8948), new object[0]);
        }

        /// <summary>
        /// Like Guru_Meditation and Render_FailedBBufferSequenceEnd, this formats with an empty
        /// argument array, so the same no-placeholder rule holds.
        /// </summary>
        public static string Render_FailedBBufferSequenceBegin()
        {
            return string.Format(App.Security.StringDecryptor.DecryptString2(8952), new object[0]);
        }

        public static string Render_FailedBBufferSequenceEnd()
        {
            return string.Format(App.Security.StringDecryptor.DecryptString2(8956), new object[0]);
        }

        /// <summary>
        /// The item fills placeholder {0}, and a null item is written as an empty string. Text that
        /// refers to {1} or higher would throw FormatException, since only one argument is passed.
        /// </summary>
        public static string Render_FailedBBufferAssign(string item)
        {
            return string.Format(App.Security.StringDecryptor.DecryptString2(8960), item);
        }

        public static string Render_FailedApplyFeature(string item)
        {
            return string.Format(App.Security.StringDecryptor.DecryptString2(8964), item);
        }

        public static string Render_FailedRenderFeature(string item)
        {
            return string.Format(App.Security.StringDecryptor.DecryptString2(8968), item);
        }

        public static string Content_FailedCreateEffect(string item)
        {
            return string.Format(App.Security.StringDecryptor.DecryptString2(8972), item);
        }

        public static string Content_FailedCreateRenderTarget(string item)
        {
            return string.Format(App.Security.StringDecryptor.DecryptString2(8976), item);
        }

        /// <summary>
        /// The 2D, 3D and cube variants differ from Content_FailedCreateRenderTarget only in the
        /// key they pass, so each can return its own text for the same kind of failure.
        /// </summary>
        public static string Content_FailedCreateRenderTarget2D(string item)
        {
            return string.Format(App.Security.StringDecryptor.DecryptString2(8980), item);
        }

        public static string Content_FailedCreateRenderTarget3D(string item)
        {
            return string.Format(App.Security.StringDecryptor.DecryptString2(8984), item);
        }

        public static string Content_FailedCreateRenderTargetCube(string item)
        {
            return string.Format(App.Security.StringDecryptor.DecryptString2(8988), item);
        }

        public static string Content_FailedCreateDepthStencilBuffer(string item)
        {
            return string.Format(App.Security.StringDecryptor.DecryptString2(8992), item);
        }

        public static string Content_FailedCreateVertexDeclaration(string item)
        {
            return string.Format(App.Security.StringDecryptor.DecryptString2(8996), item);
        }

        public static string Content_FailedCreateVertexBuffer(string item)
        {
            return string.Format(App.Security.StringDecryptor.DecryptString2(9000), item);
        }

        public static string Content_FailedCreateIndexBuffer(string item)
        {
            return string.Format(App.Security.StringDecryptor.DecryptString2(9004), item);
        }

        public static string Content_FailedCreateResolveTexture2D(string item)
        {
            return string.Format(App.Security.StringDecryptor.DecryptString2(9008), item);
        }

        /// <summary>
        /// The fetched text is formatted with item in the same way as the other one-argument
        /// methods.
        /// </summary>
        public static string Content_FailedLoad(string item)
        {
            return string.Format(App.Security.StringDecryptor.DecryptString2(9012), item);
        }
    }
}
