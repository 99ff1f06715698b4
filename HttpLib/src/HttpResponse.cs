namespace HttpLib
{
    /// <summary>
    /// Result of a request
    /// </summary>
    public class HttpResponse
    {
        /// <summary>
        /// Status name (OK, Created...), digits when it has no name, or the WebException status when no response came
        /// </summary>
        public string ResponseCode { get; set; }

        /// <summary>
        /// Body as text
        /// </summary>
        public string ResponseBody { get; set; }

        /// <summary>
        /// Body as bytes
        /// </summary>
        public byte[] ResponseByte { get; set; }

        /// <summary>
        /// The server's Date header
        /// </summary>
        public string ResponseDateTime { get; set; }
    }
}
