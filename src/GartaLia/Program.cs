/*
 * Runs one getList action and prints the outcome as one JSON line: the certificate list with
 * status success, or status error with the exception message.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace GartaLia
{
    class Program
    {
        /// <summary>
        /// Prints the certificate list as ClientOutput JSON. The argument "demo" lists the demo item.
        /// </summary>
        static void Main(string[] args)
        {
            ClientOutput output = new ClientOutput();
            Cert cert = new Cert();
            output.action = "getList";
            try
            {
                // Only an argument exactly equal to demo, in any position, switches to the demo
                // list.
                bool envDemo = Array.IndexOf(args, "demo") >= 0;
                output.certs = (List<CertItem>)cert.getList(envDemo, output);
                output.status = "success";
            }
            catch (Exception ex)
            {
                output.status = "error";
                output.message = ex.Message;
            }
            Console.WriteLine(JsonConvert.SerializeObject(output));
        }
    }
}
