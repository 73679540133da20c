/*
 * Request holding action and version strings and an untyped data payload.
 */
using Newtonsoft.Json;

namespace DemoWinApp.Model
{
    public class RequestModel
    {
        public string action { get; set; }
        public string version { get; set; }
        public object data { get; set; }
    }
}
