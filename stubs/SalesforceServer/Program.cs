// Stands for a Salesforce org on the network: runs SalesforceServer until Enter is pressed, with
// one user and a price book, printing the URLs and credentials to sign in with.
using System;
using Newtonsoft.Json.Linq;

namespace SalesforceServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (var server = new SalesforceServer())
            {
                server.AddUser("admin@example.com", "secret", "TOKEN1");
                server.Org.Insert("Pricebook2", new JObject { ["Name"] = "Standard Price Book", ["IsActive"] = true, ["IsStandard"] = true });
                Console.WriteLine("Salesforce replacement at " + server.BaseUrl);
                Console.WriteLine("token URL " + server.TokenUrl + ", client " + server.ClientId + "/" + server.ClientSecret + ", user admin@example.com, password secret + token TOKEN1");
                Console.WriteLine("Press Enter to stop.");
                Console.ReadLine();
            }
        }
    }
}
