/*
 * Maps five tables onto LINQ to SQL entity classes and opens the database named by the
 * ShoppingAndBidding connection string. The context builds its connection through the provider
 * factory that the setting names, so whichever ADO.NET provider the configuration points at is
 * used. Each table property returns the context's Table for its entity, and queries over those
 * tables are translated to SQL when they run.
 */
using System;
using System.Configuration;
using System.Data.Common;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Shopping_And_Bidding.Models
{
    public class UserDataContext : DataContext
    {
        public UserDataContext() : base(Connect("ShoppingAndBidding"))
        {
        }

        /// <summary>
        /// Resolves the factory by the setting's ProviderName, creates an unopened connection and
        /// gives it the setting's string; DataContext opens it when a query runs. With no entry of
        /// that name, setting is null and construction fails with an exception.
        /// </summary>
        static DbConnection Connect(string name)
        {
            ConnectionStringSettings setting = ConfigurationManager.ConnectionStrings[name];
            DbConnection connection = DbProviderFactories.GetFactory(setting.ProviderName).CreateConnection();
            connection.ConnectionString = setting.ConnectionString;
            return connection;
        }

        public Table<user> users { get { return GetTable<user>(); } }
        public Table<Post> Posts { get { return GetTable<Post>(); } }
        public Table<Product> Products { get { return GetTable<Product>(); } }
        public Table<cart> carts { get { return GetTable<cart>(); } }
        public Table<Bid> Bids { get { return GetTable<Bid>(); } }
    }

    [Table(Name = "users")]
    public class user
    {
        /// <summary>
        /// The database fills Uid on insert, and LINQ to SQL reads the new key back into the object
        /// after SubmitChanges; the other key columns marked the same way work alike.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true)] public int Uid { get; set; }
        [Column] public string name { get; set; }
        [Column] public string password { get; set; }
        [Column] public string email { get; set; }
        [Column] public int role { get; set; }
        [Column] public string DOB { get; set; }
        [Column] public string phone_no { get; set; }
        /// <summary>
        /// image holds a stored file name; the visitor tests look for that name as a file in the
        /// site's images folder.
        /// </summary>
        [Column] public string image { get; set; }
    }

    [Table(Name = "Posts")]
    public class Post
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)] public int PtId { get; set; }
        [Column] public string Title { get; set; }
        [Column] public string Catagory { get; set; }
        [Column] public string _Image { get; set; }
        [Column] public string Price { get; set; }
        [Column] public int user_id { get; set; }
        /// <summary>
        /// Datetime is nullable, so posts inserted without it, as the tests do, keep NULL here and
        /// can still be read.
        /// </summary>
        [Column] public DateTime? Datetime { get; set; }
    }

    [Table(Name = "Products")]
    public class Product
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)] public int Pid { get; set; }
        [Column] public string Pname { get; set; }
        [Column] public string Catagory { get; set; }
        [Column] public string _image { get; set; }
        [Column] public string Price { get; set; }
        [Column] public int user_id { get; set; }
        [Column] public int Quantity { get; set; }
    }

    [Table(Name = "carts")]
    public class cart
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)] public int Id { get; set; }
        [Column] public string Pname { get; set; }
        [Column] public string Price { get; set; }
        [Column] public int User_id { get; set; }
        [Column] public DateTime date { get; set; }
    }

    [Table(Name = "Bids")]
    public class Bid
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)] public int Id { get; set; }
        [Column] public string Amount { get; set; }
        [Column] public int user_id { get; set; }
        [Column] public int post_id { get; set; }
        [Column] public DateTime dateTime { get; set; }
    }
}
