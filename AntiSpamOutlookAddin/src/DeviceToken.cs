namespace GarlaRo.Auth
{
    /// <summary>
    /// The accounts server's reply to a device-code request.
    /// </summary>
    public class DeviceToken
    {
        public string DeviceCode { get; set; }
        public string UserCode { get; set; }
        public string VerificationUri { get; set; }
    }
}
