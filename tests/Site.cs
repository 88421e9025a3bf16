using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Mono.Data.Sqlite;

namespace Shopping_And_Bidding.Tests
{
    // One visitor's browser on the site that the README's test command serves (PORT, SITE), and that site's database.
    public class Site
    {
        static readonly string Root = "http://127.0.0.1:" + Environment.GetEnvironmentVariable("PORT") + "/";
        readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });

        public string Get(string path)
        {
            return client.GetStringAsync(Root + path).Result;
        }

        // Posts the form of name/value pairs; a file part is sent when fileName is given.
        public string Post(string path, string fileName, params string[] fields)
        {
            var form = new MultipartFormDataContent();
            for (int i = 0; i < fields.Length; i += 2)
            {
                form.Add(new StringContent(fields[i + 1]), fields[i]);
            }
            if (fileName != null)
            {
                form.Add(new ByteArrayContent(new byte[] { 1, 2, 3 }), "file", fileName);
            }
            HttpResponseMessage response = client.PostAsync(Root + path, form).Result;
            return response.Content.ReadAsStringAsync().Result;
        }

        public string LogIn(string name, string password)
        {
            return Post("Login/Authenticate", null, "name", name, "password", password);
        }

        public static object Sql(string sql, params object[] values)
        {
            string file = Path.Combine(Environment.GetEnvironmentVariable("SITE"), "App_Data", "ShoppingAndBidding.db");
            using (var connection = new SqliteConnection("Data Source=" + file))
            using (var command = new SqliteCommand(sql, connection))
            {
                connection.Open();
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                }
                return command.ExecuteScalar();
            }
        }

        public static string Unique(string name)
        {
            return name + Guid.NewGuid().ToString("N").Substring(0, 8);
        }
    }
}
