/*
 * Fetches dispatch kardex and abstract reports, their sums, search results and the min/max goods
 * codes and dates from the server, deserialising JSON with Newtonsoft. Every method reads the
 * shared AccountService.Token first and, when it is empty, sends nothing and returns a new empty
 * list or object. Otherwise it calls JsonMethods.SendAuthHeaderAndGetData with
 * AccountService.baseUrl, a concatenated query string and the token, and deserialises only a reply
 * that is non-empty and not "[]". Sum results pass through FixDecimalProperties and by-date lists
 * are sorted by Row.
 */
using ReportApp.Class;
using ReportApp.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace ReportApp.Models.Services
{
    class DispatchService
    {
        /// <summary>
        /// A null goodsid is concatenated as an empty string, so the query carries goodsId= with no
        /// value.
        /// </summary>
        public async Task<List<DispatchKardexViewModel>> GetDispatchKardexRep(int ownerid, int? goodsid, string tillDate, string fromDate)
        {
            string token = AccountService.Token;
            var DispatchKardex = new List<DispatchKardexViewModel>();
            // An empty token returns the empty list without a request, so callers see the same
            // result as a report with no rows.
            if (!String.IsNullOrEmpty(token))
            {
                var data = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl, "api/Dispatch/GetDispatchKardexReport?ownerId=" + ownerid + "&goodsId=" + goodsid + "&tillDate=" + tillDate + "&fromDate=" + fromDate, token);
                // An empty or "[]" reply leaves the pre-built empty list in place, so neither case
                // returns null.
                if (!String.IsNullOrEmpty(data) && data != "[]")
                {
                    DispatchKardex = JsonConvert.DeserializeObject<List<DispatchKardexViewModel>>(data);
                }
            }
            return DispatchKardex;
        }
        /// <summary>
        /// Filters by a goods-code range instead of a goods id, with a nullable owner that is sent
        /// as ownerId= when null.
        /// </summary>
        public async Task<List<GoodsReportViewModel>> GetDispatchAbstractRep(int? ownerid, string fromGoodsCode, string tillGoodsCode, string tillDate, string fromDate)
        {
            string token = AccountService.Token;
            var DispatchAbstract = new List<GoodsReportViewModel>();
            if (!String.IsNullOrEmpty(token))
            {
                var data = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl, "api/Dispatch/GetDispatchAbstractReport?ownerId=" + ownerid + "&fromGoodsCode=" + fromGoodsCode + "&tillGoodsCode=" + tillGoodsCode + "&fromDate=" + fromDate + "&tillDate=" + tillDate, token);
                if (!String.IsNullOrEmpty(data) && data != "[]")
                {
                    // The unpaged abstract list is returned in the order of the reply, with no
                    // client-side sort.
                    DispatchAbstract = JsonConvert.DeserializeObject<List<GoodsReportViewModel>>(data);
                }
            }
            return DispatchAbstract;
        }

        public async Task<List<GoodsReportViewModel>> GetDispatchAbstractRepByPage(int? ownerid, string fromGoodsCode, string tillGoodsCode, string tillDate, string fromDate, int page)
        {
            string token = AccountService.Token;
            var DispatchAbstract = new List<GoodsReportViewModel>();
            if (!String.IsNullOrEmpty(token))
            {
                // Differs from GetDispatchAbstractRep only by the appended page number; no page
                // size is sent.
                var data = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl, "api/Dispatch/GetDispatchAbstractReportByPage?ownerId=" + ownerid + "&fromGoodsCode=" + fromGoodsCode + "&tillGoodsCode=" + tillGoodsCode + "&fromDate=" + fromDate + "&tillDate=" + tillDate + "&page=" + page, token);
                if (!String.IsNullOrEmpty(data) && data != "[]")
                {
                    DispatchAbstract = JsonConvert.DeserializeObject<List<GoodsReportViewModel>>(data);
                }
            }
            return DispatchAbstract;
        }

        public async Task<SummationReportViewModel> GetDispatchAbstractRepSum(int? ownerid, string fromGoodsCode, string tillGoodsCode, string tillDate, string fromDate)
        {
            string token = AccountService.Token;
            // Starting from a new object means a missing token or empty reply still yields a
            // SummationReportViewModel with default values, which are then trimmed as well.
            var dispatchAbstractSum = new SummationReportViewModel();
            if (!String.IsNullOrEmpty(token))
            {
                var data = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl, "api/Dispatch/GetDispatchAbstractSum?ownerId=" + ownerid + "&fromGoodsCode=" + fromGoodsCode + "&tillGoodsCode=" + tillGoodsCode + "&fromDate=" + fromDate + "&tillDate=" + tillDate, token);
                if (!String.IsNullOrEmpty(data) && data != "[]")
                {
                    dispatchAbstractSum = JsonConvert.DeserializeObject<SummationReportViewModel>(data);
                }
            }
            // FixDecimalProperties trims all-zero fractions on every decimal property, e.g. 150.00
            // becomes 150.
            return dispatchAbstractSum.FixDecimalProperties();
        }

        public async Task<List<GoodsReportViewModel>> GetDispatchAbstractRepByDate(int? ownerid, string fromGoodsCode, string tillGoodsCode, string tillDate, string fromDate)
        {
            string token = AccountService.Token;
            var DispatchAbstract = new List<GoodsReportViewModel>();
            if (!String.IsNullOrEmpty(token))
            {
                var data = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl, "api/Dispatch/GetDispatchAbstractReportByDate?ownerId=" + ownerid + "&fromGoodsCode=" + fromGoodsCode + "&tillGoodsCode=" + tillGoodsCode + "&fromDate=" + fromDate + "&tillDate=" + tillDate, token);
                if (!String.IsNullOrEmpty(data) && data != "[]")
                {
                    DispatchAbstract = JsonConvert.DeserializeObject<List<GoodsReportViewModel>>(data);
                }
            }
            // Rows are sorted ascending by Row on the client; OrderBy is stable, so equal Row
            // values keep the reply's order.
            return DispatchAbstract.OrderBy(x => x.Row).ToList();
        }

        public async Task<List<GoodsReportViewModel>> GetDispatchAbstractRepByDateByPage(int? ownerid, string fromGoodsCode, string tillGoodsCode, string tillDate, string fromDate, int page)
        {
            string token = AccountService.Token;
            var DispatchAbstract = new List<GoodsReportViewModel>();
            if (!String.IsNullOrEmpty(token))
            {
                var data = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl, "api/Dispatch/GetDispatchAbstractReportByDateByPage?ownerId=" + ownerid + "&fromGoodsCode=" + fromGoodsCode + "&tillGoodsCode=" + tillGoodsCode + "&fromDate=" + fromDate + "&tillDate=" + tillDate + "&page=" + page, token);
                if (!String.IsNullOrEmpty(data) && data != "[]")
                {
                    DispatchAbstract = JsonConvert.DeserializeObject<List<GoodsReportViewModel>>(data);
                }
            }
            // The same Row sort as the unpaged by-date call, applied only within the returned
            // page.
            return DispatchAbstract.OrderBy(x => x.Row).ToList();
        }

        /// <summary>
        /// searchKey is URL-encoded, so characters such as '&amp;' or spaces reach the server as
        /// typed.
        /// </summary>
        public async Task<List<GoodsReportViewModel>> SearchDispatchAbstractRepByDate(int? ownerid, string fromGoodsCode, string tillGoodsCode, string tillDate, string fromDate, int page, string searchKey)
        {
            string token = AccountService.Token;
            var dispatchAbstract = new List<GoodsReportViewModel>();
            if (!String.IsNullOrEmpty(token))
            {
                // Unlike searchKey, the goods codes and dates are concatenated without encoding.
                var data = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl, "api/Dispatch/SearchDispatchAbstractReportByDate?ownerId=" + ownerid + "&fromGoodsCode=" + fromGoodsCode + "&tillGoodsCode=" + tillGoodsCode + "&fromDate=" + fromDate + "&tillDate=" + tillDate + "&page=" + page + "&searchKey=" + System.Net.WebUtility.UrlEncode(searchKey), token);
                if (!String.IsNullOrEmpty(data) && data != "[]")
                {
                    dispatchAbstract = JsonConvert.DeserializeObject<List<GoodsReportViewModel>>(data);
                }
            }
            // Search results skip the Row sort the other by-date calls apply and keep the reply's
            // order.
            return dispatchAbstract;
        }

        public async Task<GoodsCodeViewModel> GetMaxMinGoodsCode()
        {
            string token = AccountService.Token;
            var maxMinCode = new GoodsCodeViewModel();
            if (!String.IsNullOrEmpty(token))
            {
                // Takes no filters; the goods-code range comes entirely from the reply.
                var data = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl, "api/Dispatch/SendMinMaxGoodsCode", token);
                if (!String.IsNullOrEmpty(data) && data != "[]")
                {
                    maxMinCode = JsonConvert.DeserializeObject<GoodsCodeViewModel>(data);
                }
                else
                {
                    // All three return paths hand back the same variable, so a missing token or
                    // empty reply yields a GoodsCodeViewModel with default values.
                    return maxMinCode;
                }
            }
            else
            {
                return maxMinCode;
            }

            return maxMinCode;
        }

        public async Task<List<DispatchKardexViewModel>> GetDispatchKardexRepByPage(int ownerid, int? goodsid, string tillDate, string fromDate, int page)
        {
            string token = AccountService.Token;
            var DispatchKardex = new List<DispatchKardexViewModel>();
            if (!String.IsNullOrEmpty(token))
            {
                // Paged form of GetDispatchKardexRep with the same query plus the page number.
                var data = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl, "api/Dispatch/GetDispatchKardexReportByPage?ownerId=" + ownerid + "&goodsId=" + goodsid + "&tillDate=" + tillDate + "&fromDate=" + fromDate + "&page=" + page, token);
                if (!String.IsNullOrEmpty(data) && data != "[]")
                {
                    DispatchKardex = JsonConvert.DeserializeObject<List<DispatchKardexViewModel>>(data);
                }
            }
            return DispatchKardex;
        }

        public async Task<List<DispatchKardexViewModel>> SearchDispatchKardexRep(int ownerid, int? goodsid, string tillDate, string fromDate, int page, string searchKey)
        {
            string token = AccountService.Token;
            var DispatchKardex = new List<DispatchKardexViewModel>();
            if (!String.IsNullOrEmpty(token))
            {
                // Kardex search sends the paged kardex query plus the encoded searchKey.
                var data = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl, "api/Dispatch/SearchDispatchKardexReport?ownerId=" + ownerid + "&goodsId=" + goodsid + "&tillDate=" + tillDate + "&fromDate=" + fromDate + "&page=" + page + "&searchKey=" + System.Net.WebUtility.UrlEncode(searchKey), token);
                if (!String.IsNullOrEmpty(data) && data != "[]")
                {
                    DispatchKardex = JsonConvert.DeserializeObject<List<DispatchKardexViewModel>>(data);
                }
            }
            return DispatchKardex;
        }

        public async Task<SummationReportViewModel> GetDispatchKardexRepSum(int ownerid, int? goodsid, string tillDate, string fromDate)
        {
            string token = AccountService.Token;
            var dispatchKardexSum = new SummationReportViewModel();
            if (!String.IsNullOrEmpty(token))
            {
                var data = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl, "api/Dispatch/GetDispatchKardexReportSum?ownerId=" + ownerid + "&goodsId=" + goodsid + "&tillDate=" + tillDate + "&fromDate=" + fromDate, token);
                if (!String.IsNullOrEmpty(data) && data != "[]")
                {
                    dispatchKardexSum = JsonConvert.DeserializeObject<SummationReportViewModel>(data);
                }
            }
            // The kardex sum gets the same zero-fraction trimming as the abstract sum.
            return dispatchKardexSum.FixDecimalProperties();
        }

        public async Task<List<GoodsReportViewModel>> SearchDispatchAbstract(int? ownerId, string fromGoodsCode, string tillGoodsCode, string tillDate, string fromDate, int page, string searchKey)
        {
            string token = AccountService.Token;
            var DispatchAbstract = new List<GoodsReportViewModel>();
            if (!String.IsNullOrEmpty(token))
            {
                // Search over the undated abstract report; a null ownerId goes out as ownerId=
                // with no value.
                var data = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl, "api/Dispatch/SearchDispatchAbstractReport?ownerId=" + ownerId + "&fromGoodsCode=" + fromGoodsCode + "&tillGoodsCode=" + tillGoodsCode + "&fromDate=" + fromDate + "&tillDate=" + tillDate + "&page=" + page + "&searchKey=" + System.Net.WebUtility.UrlEncode(searchKey), token);
                if (!String.IsNullOrEmpty(data) && data != "[]")
                {
                    DispatchAbstract = JsonConvert.DeserializeObject<List<GoodsReportViewModel>>(data);
                }
            }
            return DispatchAbstract;
        }

        public async Task<DateViewModel> GetMaxMinDate()
        {
            string token = AccountService.Token;
            var maxMinDate = new DateViewModel();
            if (!String.IsNullOrEmpty(token))
            {
                var data = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl, "api/Dispatch/SendMaxMinDate", token);
                if (!String.IsNullOrEmpty(data) && data != "[]")
                {
                    // Dates are returned as the reply gives them, unlike
                    // OrderService.GetMaxMinDate, which inserts slashes into maxDate.
                    maxMinDate = JsonConvert.DeserializeObject<DateViewModel>(data);
                }
            }
            else
            {
                return maxMinDate;
            }

            return maxMinDate;
        }
        
    }
}
