// Stand-in for the report app's web API (see Program.cs): the rows of the data file it serves.
using System.Text.Json;

namespace ReportApi
{
    public class User
    {
        public int UserId { get; set; }
        public string LoginName { get; set; }
        public string Password { get; set; }
        public string FullName { get; set; }
        public string Code { get; set; }
        public string EmailAddress { get; set; }
        public string PhoneNumber { get; set; }
        public bool IsAdmin { get; set; }
        public List<int> Access { get; set; }
    }

    public class Owner
    {
        public int PersonId { get; set; }
        public int? OwnerId { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }

    public class Goods
    {
        public int? GoodsId { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public string GoodsTypeName { get; set; }
        public string UnitName { get; set; }
    }

    /// <summary>A receipt, an order or a dispatch: one movement of one goods for one owner.</summary>
    public class Movement
    {
        public int ReceiptNo { get; set; }
        public string ReceiptDate { get; set; }
        public int DispatchNo { get; set; }
        public string DispatchDate { get; set; }
        public int OrderID { get; set; }
        public string OrderNo { get; set; }
        public string OrderDate { get; set; }
        public string CreditDate { get; set; }
        public int OwnerId { get; set; }
        public int GoodsId { get; set; }
        public int Quantity { get; set; }
        public decimal GrossWeight { get; set; }
        public decimal NetWeight { get; set; }
        public string CarNo { get; set; }
        public string CarDriver { get; set; }
        public string BLNO { get; set; }
        public string BelongName { get; set; }
        public string SendPlace { get; set; }
        public string ProductDate { get; set; }
        public string ExpireDate { get; set; }
    }

    public class Application
    {
        public int ApplicationId { get; set; }
        public string Name { get; set; }
        public string AccessClass { get; set; }
    }

    public class Data
    {
        public string CompanyTitle { get; set; }
        public List<User> Users { get; set; }
        public List<Owner> Owners { get; set; }
        public List<Goods> Goods { get; set; }
        /// <summary>OwnerId to the ids of the users linked to that owner.</summary>
        public Dictionary<int, List<int>> OwnerUsers { get; set; }
        public List<Movement> Receipts { get; set; }
        public List<Movement> Orders { get; set; }
        public List<Movement> Dispatches { get; set; }
        public List<Application> Applications { get; set; }

        public static Data Load(string path)
        {
            var data = JsonSerializer.Deserialize<Data>(File.ReadAllText(path));
            if (data?.Owners == null || data.Goods == null || data.Users == null || data.Receipts == null || data.Orders == null || data.Dispatches == null)
                throw new InvalidDataException("فايل داده ناقص است: " + path);
            data.OwnerUsers ??= new Dictionary<int, List<int>>();
            data.Applications ??= new List<Application>();
            return data;
        }

        public Owner Owner(int id) => Owners.First(o => o.OwnerId == id);
        public Goods GoodsOf(int id) => Goods.First(g => g.GoodsId == id);
    }
}
