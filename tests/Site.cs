using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Shopping_And_Bidding.Tests
{
    // One visitor's browser on the site that the README's test command serves (PORT, SITE), and that site's database.
    public class Site
    {
        static readonly string Root = "http://127.0.0.1:" + Environment.GetEnvironmentVariable("PORT") + "/";
        /// <summary>
        /// The cookie container keeps the session cookie between calls, so one login holds for
        /// every later request made through this Site.
        /// </summary>
        readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
        public string Name, Id;

        public string Get(string path)
        {
            // GetStringAsync fails on an error status, and .Result wraps that failure in an
            // AggregateException; the tests' ThrowsAny checks rely on this.
            return client.GetStringAsync(Root + path).Result;
        }

        // Posts the form of name/value pairs; a file part is sent when fileName is given.
        public string Post(string path, string fileName, params string[] fields)
        {
            var form = new MultipartFormDataContent();
            // Fields alternate name then value, so ("name","x","email","y") gives two parts; an
            // odd count throws IndexOutOfRangeException on the last name.
            for (int i = 0; i < fields.Length; i += 2)
            {
                form.Add(new StringContent(fields[i + 1]), fields[i]);
            }
            if (fileName != null)
            {
                // The file part is always named file and holds bytes 1, 2, 3, whatever the file
                // name's extension.
                form.Add(new ByteArrayContent(new byte[] { 1, 2, 3 }), "file", fileName);
            }
            // Unlike Get, this returns the body for any status code.
            HttpResponseMessage response = client.PostAsync(Root + path, form).Result;
            return response.Content.ReadAsStringAsync().Result;
        }

        // Presses a Delete button of the page: posts to path with the page's anti-forgery token.
        public string Delete(string page, string path)
        {
            string token = Regex.Match(Get(page), "__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]*)").Groups[1].Value;
            return Post(path, null, "__RequestVerificationToken", token);
        }

        public string LogIn(string name, string password)
        {
            return Post("Login/Authenticate", null, "name", name, "password", password);
        }

        // A new member through the quick sign-up, logged in.
        public Site SignUp()
        {
            Name = Unique("member");
            Post("Home/Addnew", null, "name", Name, "password", "pw", "email", Name + "@example.org");
            LogIn(Name, "pw");
            Id = Sql("SELECT Uid FROM users WHERE name = @p0", Name).ToString();
            return this;
        }

        public static string FileOf(string folder, string name)
        {
            return Path.Combine(Environment.GetEnvironmentVariable("SITE"), folder, name);
        }

        public static object Sql(string sql, params object[] values)
        {
            using (var connection = new SqliteConnection("Data Source=" + FileOf("App_Data", "ShoppingAndBidding.db")))
            using (var command = new SqliteCommand(sql, connection))
            {
                connection.Open();
                for (int i = 0; i < values.Length; i++)
                {
                    // Values bind to @p0, @p1 and so on in order, matching the placeholders the
                    // tests write.
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                }
                // ExecuteScalar returns the first column of the first row, or null when there is
                // no row. The tests use that null to check that a user was not stored; INSERT
                // callers ignore the result.
                return command.ExecuteScalar();
            }
        }

        public static string Unique(string name)
        {
            // Appends the first 8 hex digits of a new GUID, so member becomes member followed by
            // eight characters, and names differ across tests and runs.
            return name + Guid.NewGuid().ToString("N").Substring(0, 8);
        }
    }
}
