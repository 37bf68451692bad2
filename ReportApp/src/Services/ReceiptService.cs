/*
 * Builds query strings for receipt reports and fetches them from endpoints under
 * AccountService.baseUrl. There are two kinds: kardex reports per owner and goods, and abstract
 * reports over a goods-code range. Each call reads the shared AccountService.Token and skips the
 * request when it is null or empty. Otherwise it deserializes the reply unless it is empty or
 * "[]", and in the skipped cases it returns a new empty list or default object. Paged and search
 * variants add a page number, and searches also add a URL-encoded key; every other value is
 * concatenated as given. Summations go through Tools.FixDecimalProperties, including the default
 * object.
 */
using ReportApp.Class;
using ReportApp.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;

namespace ReportApp.Services
{
    public class ReceiptService
    {
        /// <summary>
        /// Static, so all instances and callers share one value for each of these four filter
        /// properties.
        /// </summary>
        public static string FromDate { get; set; }
        public static string TillDate { get; set; }
        public static int OwnerId { get; set; }
        public static int GoodsId { get; set; }
        string baseUrl = "http://api.vendor-host.example/token";
        /// <summary>
        /// ownerid is a non-nullable int and is always sent, while a null goodsid becomes an empty
        /// value. For example, ownerid 3, goodsid null, fromDate "a" and tillDate "b" give
        /// "api/Receipt/GetReceiptKardexReport?ownerId=3&amp;goodsId=&amp;tillDate=b&amp;fromDate=a",
        /// with tillDate placed before fromDate.
        /// </summary>
        public async Task<List<ReceipKardexViewModel>> GetReceiptKardexRep(
               int ownerid, int? goodsid,
               string fromDate, string tillDate
               )
        {
            var token = AccountService.Token;

            var list = new List<ReceipKardexViewModel>();

            if (String.IsNullOrEmpty(token) == false)
            {
                string mydata = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl,
                    "api/Receipt/GetReceiptKardexReport?ownerId=" + ownerid + "&goodsId=" + goodsid
                    + "&tillDate=" + tillDate + "&fromDate=" + fromDate,
                    token);

                // The "[]" test is a plain string comparison. A spaced empty array such as "[ ]"
                // still reaches the deserializer and yields an empty list.
                if (string.IsNullOrEmpty(mydata) == false && mydata != "[]")
                {
                    list = JsonConvert.DeserializeObject<List<ReceipKardexViewModel>>(mydata);
                }
            }

            return list;
        }

        /// <summary>
        /// Sends the same four filters, in the same order, as GetReceiptKardexRep, so a report and
        /// its total can be requested with identical arguments.
        /// </summary>
        public async Task<SummationReportViewModel> GetReceiptKardexSum(
             int ownerid, int? goodsid, string fromDate, string tillDate
             )
        {
            var token = AccountService.Token;

            var summationReport = new SummationReportViewModel();

            if (String.IsNullOrEmpty(token) == false)
            {
                string mydata = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl,
                    "api/Receipt/GetReceiptKardexSummation?ownerId=" + ownerid + "&goodsId=" + goodsid
                    + "&tillDate=" + tillDate + "&fromDate=" + fromDate,
                    token);

                if (string.IsNullOrEmpty(mydata) == false && mydata != "[]")
                {
                    summationReport = JsonConvert.DeserializeObject<SummationReportViewModel>(mydata);
                }
            }

            return Tools.FixDecimalProperties<SummationReportViewModel>(summationReport);
        }

        /// <summary>
        /// A null ownerid gives "ownerId=&amp;". The goods-code bounds and the dates go into the
        /// query as given, and page is appended last.
        /// </summary>
        public async Task<List<GoodsReportViewModel>> GetReceiptAbstractRepByPage(
                   int? ownerid,
                   string fromGoodsCode, string tillGoodsCode, string fromDate, string tillDate, int page
                   )
        {
            var token = AccountService.Token;

            var list = new List<GoodsReportViewModel>();

            if (String.IsNullOrEmpty(token) == false)
            {
                string mydata = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl,
                    "api/Receipt/GetReceiptAbstractReportByPage?ownerId=" + ownerid + "&fromGoodsCode=" + fromGoodsCode +
                    "&tillGoodsCode=" + tillGoodsCode +
                    "&fromDate=" + fromDate + "&tillDate=" + tillDate + "&page=" + page.ToString(),
                    token);

                if (string.IsNullOrEmpty(mydata) == false && mydata != "[]")
                {
                    list = JsonConvert.DeserializeObject<List<GoodsReportViewModel>>(mydata);
                }
            }

            return list;
        }

        /// <summary>
        /// Builds the same query as GetReceiptAbstractRepByPage, then appends searchKey after page,
        /// URL-encoded, so "x y" arrives as "searchKey=x+y" and a null key as an empty value.
        /// </summary>
        public async Task<List<GoodsReportViewModel>> SearchReceiptAbstractRep(
              int? ownerid,
              string fromGoodsCode, string tillGoodsCode, string fromDate, string tillDate, int page, string searchKey
              )
        {
            var token = AccountService.Token;

            var list = new List<GoodsReportViewModel>();
            if (String.IsNullOrEmpty(token) == false)
            {
                string mydata = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl,
                    "api/Receipt/SearchReceiptAbstractReport?ownerId=" + ownerid + "&fromGoodsCode=" + fromGoodsCode +
                    "&tillGoodsCode=" + tillGoodsCode +
                    "&fromDate=" + fromDate + "&tillDate=" + tillDate + "&page=" + page.ToString() + "&searchKey=" + System.Net.WebUtility.UrlEncode(searchKey),
                    token);

                if (string.IsNullOrEmpty(mydata) == false && mydata != "[]")
                {
                    list = JsonConvert.DeserializeObject<List<GoodsReportViewModel>>(mydata);
                }
            }
            return list;
        }

        /// <summary>
        /// Uses the filters of GetReceiptAbstractRepByPage without the page parameter. The result
        /// passes through Tools.FixDecimalProperties even when it is the default object.
        /// </summary>
        public async Task<SummationReportViewModel> GetReceiptAbstractRepSum(
              int? ownerid, string fromGoodsCode, string tillGoodsCode, string fromDate, string tillDate
              )
        {
            var token = AccountService.Token;

            var summationReport = new SummationReportViewModel();

            if (String.IsNullOrEmpty(token) == false)
            {
                string mydata = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl,
                    "api/Receipt/GetReceiptAbstractSummation?ownerId=" + ownerid + "&fromGoodsCode=" + fromGoodsCode +
                    "&tillGoodsCode=" + tillGoodsCode +
                    "&fromDate=" + fromDate + "&tillDate=" + tillDate,
                    token);

                if (string.IsNullOrEmpty(mydata) == false && mydata != "[]")
                {
                    summationReport = JsonConvert.DeserializeObject<SummationReportViewModel>(mydata);
                }
            }

            return Tools.FixDecimalProperties<SummationReportViewModel>(summationReport);
        }

        /// <summary>
        /// Has the same parameters and query layout as GetReceiptAbstractRepByPage; only the
        /// endpoint, "GetReceiptAbstractReportByDateByPage", differs.
        /// </summary>
        public async Task<List<GoodsReportViewModel>> GetReceiptAbstractRepByDateByPage(
                   int? ownerid,
                   string fromGoodsCode, string tillGoodsCode, string fromDate, string tillDate, int page
                   )
        {

            var token = AccountService.Token;

            var list = new List<GoodsReportViewModel>();

            if (String.IsNullOrEmpty(token) == false)
            {
                string mydata = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl,
                    "api/Receipt/GetReceiptAbstractReportByDateByPage?ownerId=" + ownerid + "&fromGoodsCode=" + fromGoodsCode +
                    "&tillGoodsCode=" + tillGoodsCode +
                    "&fromDate=" + fromDate + "&tillDate=" + tillDate + "&page=" + page.ToString(),
                    token);

                if (string.IsNullOrEmpty(mydata) == false && mydata != "[]")
                {
                    list = JsonConvert.DeserializeObject<List<GoodsReportViewModel>>(mydata);
                }
            }

            return list;
        }

        /// <summary>
        /// The date-based counterpart of SearchReceiptAbstractRep, with the same parameters and
        /// encoding, sent to "SearchReceiptAbstractReportByDate".
        /// </summary>
        public async Task<List<GoodsReportViewModel>> SearchReceiptAbstractRepByDate(
              int? ownerid,
              string fromGoodsCode, string tillGoodsCode, string fromDate, string tillDate, int page, string searchKey
              )
        {
            var token = AccountService.Token;

            var list = new List<GoodsReportViewModel>();
            if (String.IsNullOrEmpty(token) == false)
            {
                string mydata = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl,
                    "api/Receipt/SearchReceiptAbstractReportByDate?ownerId=" + ownerid + "&fromGoodsCode=" + fromGoodsCode +
                    "&tillGoodsCode=" + tillGoodsCode +
                    "&fromDate=" + fromDate + "&tillDate=" + tillDate + "&page=" + page.ToString() + "&searchKey=" + System.Net.WebUtility.UrlEncode(searchKey),
                    token);

                if (string.IsNullOrEmpty(mydata) == false && mydata != "[]")
                {
                    list = JsonConvert.DeserializeObject<List<GoodsReportViewModel>>(mydata);
                }
            }
            return list;
        }
        /// <summary>
        /// Adds page after fromDate to the kardex query. For example, ownerid 3, goodsid 8,
        /// fromDate "a", tillDate "b" and page 1 give
        /// "...?ownerId=3&amp;goodsId=8&amp;tillDate=b&amp;fromDate=a&amp;page=1".
        /// </summary>
        public async Task<List<ReceipKardexViewModel>> GetReceiptKardexRepByPage(
               int ownerid, int? goodsid,
               string fromDate, string tillDate, int page
               )
        {
            var token = AccountService.Token;

            var list = new List<ReceipKardexViewModel>();

            if (String.IsNullOrEmpty(token) == false)
            {
                string mydata = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl,
                    "api/Receipt/GetReceiptKardexReportByPage?ownerId=" + ownerid + "&goodsId=" + goodsid
                    + "&tillDate=" + tillDate + "&fromDate=" + fromDate + "&page=" + page.ToString(),
                    token);

                if (string.IsNullOrEmpty(mydata) == false && mydata != "[]")
                {
                    list = JsonConvert.DeserializeObject<List<ReceipKardexViewModel>>(mydata);
                }
            }

            return list;
        }
        /// <summary>
        /// Builds the same query as GetReceiptKardexRepByPage with the URL-encoded searchKey added
        /// last; a null key becomes an empty value.
        /// </summary>
        public async Task<List<ReceipKardexViewModel>> SearchReceiptKardexRep(
              int ownerid, int? goodsid,
              string fromDate, string tillDate, int page, string searchKey
              )
        {
            var token = AccountService.Token;

            var list = new List<ReceipKardexViewModel>();
            if (String.IsNullOrEmpty(token) == false)
            {
                string mydata = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl,
                    "api/Receipt/SearchReceiptKardexReport?ownerId=" + ownerid + "&goodsId=" + goodsid
                    + "&tillDate=" + tillDate + "&fromDate=" + fromDate + "&page=" + page.ToString()
                    + "&searchKey=" + System.Net.WebUtility.UrlEncode(searchKey),
                    token);

                if (string.IsNullOrEmpty(mydata) == false && mydata != "[]")
                {
                    list = JsonConvert.DeserializeObject<List<ReceipKardexViewModel>>(mydata);
                }
            }
            return list;
        }

        /// <summary>
        /// Mirrors GoodsService.GetMaxMinDate but calls the receipt endpoint. Without a token, or
        /// on an empty or "[]" reply, it returns a default DateViewModel.
        /// </summary>
        public async Task<DateViewModel> GetMaxMinDate()
        {
            var token = AccountService.Token;
            var date = new DateViewModel();

            if (String.IsNullOrEmpty(token) == false)
            {
                string mydata = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl, "api/Receipt/SendMaxMinDate", token);

                if (string.IsNullOrEmpty(mydata) == false && mydata != "[]")
                {
                    date = JsonConvert.DeserializeObject<DateViewModel>(mydata);
                }

                return date;
            }
            return date;
        }
        /// <summary>
        /// Without a token, or on an empty or "[]" reply, returns a new GoodsCodeViewModel with
        /// default property values instead of null.
        /// </summary>
        public async Task<GoodsCodeViewModel> GetMaxMinGoodsCode()
        {
            var token = AccountService.Token;
            var goodcode = new GoodsCodeViewModel();

            if (String.IsNullOrEmpty(token) == false)
            {
                string mydata = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl, "api/Receipt/SendMaxMinGoodsCode", token);

                if (string.IsNullOrEmpty(mydata) == false && mydata != "[]")
                {
                    goodcode = JsonConvert.DeserializeObject<GoodsCodeViewModel>(mydata);
                }
            }

            return goodcode;
        }
    }
}
