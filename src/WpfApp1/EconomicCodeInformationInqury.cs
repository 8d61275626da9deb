using System;
using System.Threading.Tasks;
using System.Net.Http;

namespace WpfApp1
{
    public static class EconomicCodeInformationInqury
    {
        /// <summary>
        /// A single shared client for every lookup; the 10-second timeout surfaces as
        /// TaskCanceledException.
        /// </summary>
        private static readonly HttpClient client = new HttpClient()
        {
            Timeout = TimeSpan.FromSeconds(10) // Set the timeout to 10 seconds
        };

        /// <summary>
        /// Returns 0 with ecTitle set, -1 when the reply has fewer than three space-separated
        /// parts, and -2 on any HTTP, timeout or other failure; ecTitle is empty unless 0 is
        /// returned.
        /// </summary>
        public static int InquryEconomicCodeInformation(string ecoNumber, out string ecTitle)
        {
            // The number goes into the query string as typed; the input box only admits digits.
            // TAXINFO_URL, where set, stands in place of the server's address.
            string url = $"{Environment.GetEnvironmentVariable("TAXINFO_URL") ?? "https://taxinfo.example"}/Tax/v1/api/v1/TaxMemory/GetEconomicCodeInformation?econumber={ecoNumber}";
            ecTitle = "";

            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url))
                {
                    // Synchronous send, so the calling UI thread waits up to the timeout.
                    using (HttpResponseMessage response = client.Send(request))
                    {
                        response.EnsureSuccessStatusCode();

                        string responseString = response.Content.ReadAsStringAsync().Result;
                        // Splits into at most three parts, so a title containing spaces stays
                        // whole in the last part; "a b Some Title" yields "Some Title".
                        string[] parts = responseString.Split(new char[] { ' ' }, 3);
                        if (parts.Length >= 3)
                        {
                            ecTitle = parts[parts.Length - 1];
                            return 0;
                        }
                        return -1;
                    }
                }
            }
            catch (TaskCanceledException)
            {
                // Handle timeout exception
                return -2;
            }
            catch (Exception ex)
            {
                // Handle other exceptions
                return -2;
            }
        }
    }
}
