// Stand-in for the report app's web API (see Program.cs): every answer is computed from the data
// file, with the names the app's models read. Tokens it issues are held in memory and name the user.
using System.Collections.Concurrent;
using System.Globalization;

namespace ReportApi
{
    public static class Server
    {
        public const int PageSize = 5;

        static Data data;
        static string dataPath;
        static volatile string progress = "0";
        static readonly ConcurrentDictionary<string, string> tokens = new ConcurrentDictionary<string, string>();

        public static WebApplication Create(string path, string[] args)
        {
            dataPath = path;
            data = Data.Load(path);
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.ClearProviders();
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
            var app = builder.Build();

            app.Use(async (c, next) =>
            {
                var path = c.Request.Path.Value ?? "";
                bool open = !path.StartsWith("/api/", StringComparison.OrdinalIgnoreCase)
                    || path.Equals("/api/Application/GetCompanyTitle", StringComparison.OrdinalIgnoreCase)
                    || path.Equals("/api/Account/GetProgressValue", StringComparison.OrdinalIgnoreCase);
                if (!open && UserOf(c) == null)
                {
                    c.Response.StatusCode = 401;
                    return;
                }
                await next();
            });

            app.MapPost("/token", async c =>
            {
                var form = await c.Request.ReadFormAsync();
                var user = data.Users.FirstOrDefault(u => u.LoginName == form["username"] && u.Password == form["password"]);
                if (form["grant_type"] != "password" || user == null)
                {
                    c.Response.StatusCode = 400;
                    await c.Response.WriteAsJsonAsync(new { error = "invalid_grant" });
                    return;
                }
                var token = Guid.NewGuid().ToString("N");
                tokens[token] = user.LoginName;
                await c.Response.WriteAsJsonAsync(new { access_token = token, token_type = "bearer" });
            });

            var api = app.MapGroup("/api");
            api.MapGet("/Application/GetCompanyTitle", () => Results.Json(data.CompanyTitle));
            api.MapGet("/Application/GetAll", () => data.Applications);
            api.MapGet("/User/GetUserLogined", (HttpContext c) =>
                Q(c, "isUser") == "true" ? Results.Json(UserView(UserOf(c))) : Results.Json(UserOf(c).LoginName));
            api.MapGet("/User/GetUserList", () => data.Users.Select(UserView));
            api.MapGet("/UserGroup/CheckCSAccess", (HttpContext c) => UserOf(c).Access.Contains(QInt(c, "index") ?? -1));

            api.MapGet("/Owner/GetOwners", () => data.Owners);
            api.MapGet("/Owner/GetOwnerList", () => data.Owners.Where(o => o.OwnerId != null));
            api.MapGet("/Owner/SearchOwner", (HttpContext c) =>
                data.Owners.Where(o => o.OwnerId != null && Spell(o.Name).Contains(Spell(Q(c, "searchKey")))));
            api.MapGet("/Owner/GetUserForOwner", (HttpContext c) =>
                data.OwnerUsers.GetValueOrDefault(QInt(c, "id") ?? 0, new List<int>())
                    .Select(id => UserView(data.Users.First(u => u.UserId == id))));
            api.MapPost("/Owner/AddUserAccessToOwner", (OwnerUsers body) =>
            {
                data.OwnerUsers[body.OwnerId] = body.UserID.Distinct().ToList();
                return Results.Json("عملیات با موفقیت انجام شد");
            });

            api.MapGet("/Goods/GetGoods", () => data.Goods);
            api.MapGet("/Goods/SendMaxMinDate", () => MaxMin(data.Receipts.Select(r => r.ReceiptDate).Concat(data.Dispatches.Select(d => d.DispatchDate))));
            api.MapGet("/Receipt/SendMaxMinDate", () => MaxMin(data.Receipts.Select(r => r.ReceiptDate)));
            api.MapGet("/Dispatch/SendMaxMinDate", () => MaxMin(data.Dispatches.Select(d => d.DispatchDate)));
            api.MapGet("/Order/SendMaxMinDate", () => MaxMin(data.Orders.Select(o => o.OrderDate)));
            api.MapGet("/Receipt/SendMaxMinGoodsCode", GoodsCodes);
            api.MapGet("/Dispatch/SendMinMaxGoodsCode", GoodsCodes);

            api.MapGet("/Goods/getGoodsReportByPage", (HttpContext c) => Paged(GoodsRemain(c), c));
            api.MapGet("/Goods/GetSummation", (HttpContext c) => Sum(GoodsRemain(c)));

            api.MapGet("/Receipt/GetReceiptKardexReportByPage", (HttpContext c) => Paged(Kardex(c, data.Receipts, r => r.ReceiptDate, r => r.ReceiptNo).Select((r, i) => KardexRow(r, i, true)), c));
            api.MapGet("/Receipt/GetReceiptKardexSummation", (HttpContext c) => Sum(Kardex(c, data.Receipts, r => r.ReceiptDate, r => r.ReceiptNo)));
            api.MapGet("/Dispatch/GetDispatchKardexReportByPage", (HttpContext c) => Paged(Kardex(c, data.Dispatches, d => d.DispatchDate, d => d.DispatchNo).Select((d, i) => KardexRow(d, i, false)), c));
            api.MapGet("/Dispatch/GetDispatchKardexReportSum", (HttpContext c) => Sum(Kardex(c, data.Dispatches, d => d.DispatchDate, d => d.DispatchNo)));

            api.MapGet("/Receipt/GetReceiptAbstractReportByPage", (HttpContext c) => Paged(Abstract(c, data.Receipts, r => r.ReceiptDate, false, true), c));
            api.MapGet("/Receipt/GetReceiptAbstractSummation", (HttpContext c) => Sum(Abstract(c, data.Receipts, r => r.ReceiptDate, false, true)));
            api.MapGet("/Dispatch/GetDispatchAbstractReportByPage", (HttpContext c) => Paged(Abstract(c, data.Dispatches, d => d.DispatchDate, false, false), c));
            api.MapGet("/Dispatch/GetDispatchAbstractSum", (HttpContext c) => Sum(Abstract(c, data.Dispatches, d => d.DispatchDate, false, false)));
            api.MapGet("/Receipt/GetReceiptAbstractReportByDateByPage", (HttpContext c) => Paged(Abstract(c, data.Receipts, r => r.ReceiptDate, true, true), c));
            api.MapGet("/Dispatch/GetDispatchAbstractReportByDateByPage", (HttpContext c) => Paged(Abstract(c, data.Dispatches, d => d.DispatchDate, true, false), c));

            api.MapGet("/Order/GetOwnerPartyOrderGoodsRemainReportByPage", (HttpContext c) => Paged(OrderBalance(c), c));
            api.MapGet("/Order/GetOwnerPartyOrderGoodsRemainSum", (HttpContext c) => OrderTotal(OrderBalance(c)));

            api.MapGet("/Account/GetCSData", (HttpContext c) =>
            {
                var appId = QInt(c, "appId");
                if (!data.Applications.Any(a => a.ApplicationId == appId))
                {
                    progress = "برنامه با شناسه " + Q(c, "appId") + " یافت نشد";
                    return;
                }
                progress = "0";
                Task.Run(Reload);
            });
            api.MapGet("/Account/GetProgressValue", () => Results.Json(progress));
            return app;
        }

        /// <summary>Reads the data file again, step by step, and serves it once it is whole.</summary>
        static async Task Reload()
        {
            try
            {
                await Step("25");
                var fresh = Data.Load(dataPath);
                await Step("75");
                data = fresh;
                await Step("100");
            }
            catch (Exception e)
            {
                progress = e.Message;
            }
        }

        static async Task Step(string percent)
        {
            await Task.Delay(300);
            progress = percent;
        }

        public class OwnerUsers
        {
            public int OwnerId { get; set; }
            public List<int> UserID { get; set; }
        }

        static User UserOf(HttpContext c)
        {
            var header = c.Request.Headers.Authorization.ToString();
            if (!header.StartsWith("Bearer ") || !tokens.TryGetValue(header.Substring(7), out var login))
                return null;
            return data.Users.FirstOrDefault(u => u.LoginName == login);
        }

        static object UserView(User u) => new { u.UserId, u.FullName, u.LoginName, u.EmailAddress, u.PhoneNumber, u.IsAdmin, u.Code };

        static string Q(HttpContext c, string name) => c.Request.Query[name].ToString();

        static int? QInt(HttpContext c, string name) => int.TryParse(Q(c, name), out var v) ? v : null;

        /// <summary>A date parameter as yyyyMMdd; the app sends some with slashes.</summary>
        static string QDate(HttpContext c, string name) => Q(c, name).Replace("/", "");

        /// <summary>The server's spelling: Persian yeh and kaf as their Arabic forms.</summary>
        static string Spell(string text) => (text ?? "").Replace('ی', 'ي').Replace('ک', 'ك').Trim();

        static string Show(string date) => date != null && date.Length == 8 ? date.Substring(0, 4) + "/" + date.Substring(4, 2) + "/" + date.Substring(6, 2) : date;

        static string Fix(decimal weight) => weight.ToString("0.###", CultureInfo.InvariantCulture);

        static bool Between(string value, string from, string till) =>
            (from == "" || string.CompareOrdinal(value, from) >= 0) && (till == "" || string.CompareOrdinal(value, till) <= 0);

        static object MaxMin(IEnumerable<string> dates) => new { minDate = dates.Min(), maxDate = dates.Max() };

        static object GoodsCodes()
        {
            var codes = data.Goods.Where(g => g.GoodsId != null).Select(g => g.GoodsCode).OrderBy(c => c, StringComparer.Ordinal).ToList();
            return new { minGoodsCode = codes.First(), maxGoodsCode = codes.Last() };
        }

        static IEnumerable<object> Paged(IEnumerable<object> rows, HttpContext c) =>
            rows.Skip(((QInt(c, "page") ?? 1) - 1) * PageSize).Take(PageSize);

        static object Sum(IEnumerable<dynamic> rows)
        {
            var list = rows.ToList();
            int quantity = list.Sum(r => (int)r.Quantity);
            decimal gross = list.Sum(r => (decimal)r.GrossWeight), net = list.Sum(r => (decimal)r.NetWeight);
            return new { sumQuantity = quantity, sumGrossWeight = gross, sumNetWeight = net, FixedNetWeight = (double)net, FixedGrossWeight = (double)gross };
        }

        /// <summary>One row per owner and goods (and date, when byDate), movements summed.</summary>
        static IEnumerable<object> Rows(IEnumerable<(int owner, int goods, string date, int quantity, decimal gross, decimal net)> movements, bool receipt)
        {
            return movements
                .GroupBy(m => (m.owner, m.goods, m.date))
                .Select(g => (key: g.Key, quantity: g.Sum(m => m.quantity), gross: g.Sum(m => m.gross), net: g.Sum(m => m.net)))
                .OrderBy(g => g.key.date).ThenBy(g => data.Owner(g.key.owner).Code).ThenBy(g => data.GoodsOf(g.key.goods).GoodsCode)
                .Select((g, i) =>
                {
                    var owner = data.Owner(g.key.owner);
                    var goods = data.GoodsOf(g.key.goods);
                    return (object)new
                    {
                        Row = i + 1, OwnerId = g.key.owner, GoodsId = g.key.goods, OwnerCode = owner.Code, OwnerName = owner.Name,
                        goods.GoodsCode, goods.GoodsName, goods.UnitName, goods.GoodsTypeName,
                        Quantity = g.quantity, GrossWeight = g.gross, NetWeight = g.net, FixedNetWeight = (double)g.net, FixedGrossWeight = (double)g.gross,
                        ReceiptDate = receipt && g.key.date != "" ? Show(g.key.date) : null,
                        DispatchDate = !receipt && g.key.date != "" ? Show(g.key.date) : null
                    };
                });
        }

        static IEnumerable<object> GoodsRemain(HttpContext c)
        {
            int? owner = QInt(c, "ownerId"), goods = QInt(c, "goodsId");
            var till = QDate(c, "tillDate");
            bool Wanted(Movement m, string date) => (owner == null || m.OwnerId == owner) && (goods == null || m.GoodsId == goods) && Between(date, "", till);
            var moves = data.Receipts.Where(r => Wanted(r, r.ReceiptDate)).Select(r => (r.OwnerId, r.GoodsId, "", r.Quantity, r.GrossWeight, r.NetWeight))
                .Concat(data.Dispatches.Where(d => Wanted(d, d.DispatchDate)).Select(d => (d.OwnerId, d.GoodsId, "", -d.Quantity, -d.GrossWeight, -d.NetWeight)));
            return Rows(moves, true);
        }

        static IEnumerable<object> Abstract(HttpContext c, List<Movement> movements, Func<Movement, string> date, bool byDate, bool receipt)
        {
            int? owner = QInt(c, "ownerId");
            string from = QDate(c, "fromDate"), till = QDate(c, "tillDate"), fromCode = Q(c, "fromGoodsCode"), tillCode = Q(c, "tillGoodsCode");
            var moves = movements
                .Where(m => (owner == null || m.OwnerId == owner) && Between(date(m), from, till) && Between(data.GoodsOf(m.GoodsId).GoodsCode, fromCode, tillCode))
                .Select(m => (m.OwnerId, m.GoodsId, byDate ? date(m) : "", m.Quantity, m.GrossWeight, m.NetWeight));
            return Rows(moves, receipt);
        }

        static IEnumerable<Movement> Kardex(HttpContext c, List<Movement> movements, Func<Movement, string> date, Func<Movement, int> number)
        {
            int? owner = QInt(c, "ownerId"), goods = QInt(c, "goodsId");
            string from = QDate(c, "fromDate"), till = QDate(c, "tillDate");
            return movements
                .Where(m => (owner == null || m.OwnerId == owner) && (goods == null || m.GoodsId == goods) && Between(date(m), from, till))
                .OrderBy(date).ThenBy(number);
        }

        static object KardexRow(Movement m, int index, bool receipt)
        {
            var owner = data.Owner(m.OwnerId);
            var goods = data.GoodsOf(m.GoodsId);
            var order = receipt ? null : data.Orders.FirstOrDefault(o => o.OrderNo == m.OrderNo);
            return new
            {
                Row = index + 1, OwnerCode = owner.Code, OwnerName = owner.Name, m.OwnerId, m.GoodsId,
                ReceiptNo = receipt ? m.ReceiptNo : 0, ReceiptDate = Show(m.ReceiptDate),
                DispatchNo = receipt ? 0 : m.DispatchNo, DispatchDate = Show(m.DispatchDate),
                m.OrderNo, OrderDate = Show(order?.OrderDate), CreditDate = Show(order?.CreditDate), m.BelongName,
                m.CarNo, m.CarDriver, m.BLNO, m.SendPlace, ProductDate = Show(m.ProductDate), ExpireDate = Show(m.ExpireDate),
                goods.GoodsCode, goods.GoodsName, goods.GoodsTypeName, goods.UnitName,
                m.Quantity, m.GrossWeight, m.NetWeight, FixedNetWeight = Fix(m.NetWeight), FixedGrossWeight = Fix(m.GrossWeight)
            };
        }

        class Balance
        {
            public int OrderQuantity, DispatchQuantity;
            public decimal OrderGrossWeight, OrderNetWeight, DispatchGrossWeight, DispatchNetWeight;
        }

        static IEnumerable<(Movement order, Balance balance)> Orders(HttpContext c)
        {
            int? owner = QInt(c, "ownerId");
            var till = QDate(c, "tillDate");
            foreach (var order in data.Orders.Where(o => (owner == null || o.OwnerId == owner) && Between(o.OrderDate, "", till)).OrderBy(o => o.OrderDate).ThenBy(o => o.OrderNo))
            {
                var taken = data.Dispatches.Where(d => d.OrderNo == order.OrderNo && Between(d.DispatchDate, "", till)).ToList();
                yield return (order, new Balance
                {
                    OrderQuantity = order.Quantity, OrderGrossWeight = order.GrossWeight, OrderNetWeight = order.NetWeight,
                    DispatchQuantity = taken.Sum(d => d.Quantity), DispatchGrossWeight = taken.Sum(d => d.GrossWeight), DispatchNetWeight = taken.Sum(d => d.NetWeight)
                });
            }
        }

        static object BalanceRow(Balance b, Movement order, int row)
        {
            var owner = order == null ? null : data.Owner(order.OwnerId);
            var goods = order == null ? null : data.GoodsOf(order.GoodsId);
            return new
            {
                Row = row, OwnerCode = owner?.Code, OwnerName = owner?.Name, OwnerId = order?.OwnerId ?? 0,
                OrderID = order?.OrderID ?? 0, order?.OrderNo, OrderDate = Show(order?.OrderDate), CreditDate = Show(order?.CreditDate), order?.BelongName,
                goods?.GoodsCode, goods?.GoodsName,
                b.OrderQuantity, b.OrderGrossWeight, b.OrderNetWeight, FOrderGrossWeight = Fix(b.OrderGrossWeight), FOrderNetWeight = Fix(b.OrderNetWeight),
                b.DispatchQuantity, b.DispatchGrossWeight, b.DispatchNetWeight, FDispatchGrossWeight = Fix(b.DispatchGrossWeight), FDispatchNetWeight = Fix(b.DispatchNetWeight),
                QuantityRemain = b.OrderQuantity - b.DispatchQuantity,
                GrossWeightRemain = b.OrderGrossWeight - b.DispatchGrossWeight, RemainNetWeight = b.OrderNetWeight - b.DispatchNetWeight,
                FGrossWeightRemain = Fix(b.OrderGrossWeight - b.DispatchGrossWeight), FRemainNetWeight = Fix(b.OrderNetWeight - b.DispatchNetWeight)
            };
        }

        static IEnumerable<object> OrderBalance(HttpContext c) => Orders(c).Select((o, i) => BalanceRow(o.balance, o.order, i + 1));

        static object OrderTotal(IEnumerable<object> rows)
        {
            var total = new Balance();
            foreach (dynamic r in rows)
            {
                total.OrderQuantity += r.OrderQuantity; total.OrderGrossWeight += r.OrderGrossWeight; total.OrderNetWeight += r.OrderNetWeight;
                total.DispatchQuantity += r.DispatchQuantity; total.DispatchGrossWeight += r.DispatchGrossWeight; total.DispatchNetWeight += r.DispatchNetWeight;
            }
            return BalanceRow(total, null, 0);
        }
    }
}
