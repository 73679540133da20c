/*
 * JSON envelope that LoadUsb returns: StatusCode 1 marks failure, and Msg defaults to an empty
 * string.
 */
using System;

namespace DemoWinApp.Model
{
    public class BaseResponse
    {
        public int StatusCode { get; set; }
        public string Msg { get; set; } = "";
        public object Data { get; set; }
        public string Version { get; set; }
    }
}
