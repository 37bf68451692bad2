/*
 * Fetches goods lists, date bounds and remaining-goods reports from endpoints under
 * AccountService.baseUrl. Every method reads the shared AccountService.Token at call time and
 * makes no request when it is null or empty. Otherwise it deserializes the response, unless the
 * response is empty or "[]". In those skipped cases the method returns a new empty list or default
 * object rather than null. Summation results pass through Tools.FixDecimalProperties before they
 * are returned.
 */
using Newtonsoft.Json;
using ReportApp.Class;
using ReportApp.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ReportApp.Services
{
    public class GoodsService
    {
        public async Task<List<GoodsViewModel>> GetGoods()
        {
            var token = AccountService.Token;
            var goodlist = new List<GoodsViewModel>();

            if (String.IsNullOrEmpty(token) == false)
            {
                string mydata = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl, "api/Goods/GetGoods", token);

                if (string.IsNullOrEmpty(mydata) == false && mydata != "[]")
                {
                    goodlist = JsonConvert.DeserializeObject<List<GoodsViewModel>>(mydata);
                }
            }

            return goodlist;
        }

        /// <summary>
        /// Both return paths give the same object; without a token it is a default DateViewModel.
        /// </summary>
        public async Task<DateViewModel> GetMaxMinDate()
        {
            var token = AccountService.Token;
            var date = new DateViewModel();

            if (String.IsNullOrEmpty(token) == false)
            {
                string mydata = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl, "api/Goods/SendMaxMinDate", token);

                if (string.IsNullOrEmpty(mydata) == false && mydata != "[]")
                {
                    date = JsonConvert.DeserializeObject<DateViewModel>(mydata);
                }

                return date;
            }

            return date;
        }

        /// <summary>
        /// String concatenation turns null ids into empty query values. For example, ownerid 4,
        /// goodsid null and tillDate "x" give
        /// "api/Goods/getGoodsReport?ownerId=4&amp;goodsId=&amp;tillDate=x". tillDate is inserted
        /// as given, without URL encoding.
        /// </summary>
        public async Task<List<GoodsReportViewModel>> GetGoodsRemainRep(
            int? ownerid, int? goodsid, string tillDate
            )
        {
            var token = AccountService.Token;
            var list = new List<GoodsReportViewModel>();

            if (String.IsNullOrEmpty(token) == false)
            {
                string mydata = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl,
                    "api/Goods/getGoodsReport?ownerId=" + ownerid + "&goodsId=" + goodsid
                    + "&tillDate=" + tillDate,
                    token);

                if (string.IsNullOrEmpty(mydata) == false && mydata != "[]")
                {
                    list = JsonConvert.DeserializeObject<List<GoodsReportViewModel>>(mydata);
                }
            }

            return list;
        }

        /// <summary>
        /// Builds the same query as GetGoodsRemainRep with the page number appended last, e.g.
        /// "...&amp;tillDate=x&amp;page=2".
        /// </summary>
        public async Task<List<GoodsReportViewModel>> GetGoodsRemainRepByPage(
            int? ownerid, int? goodsid, string tillDate, int page
            )
        {
            var token = AccountService.Token;
            var list = new List<GoodsReportViewModel>();

            if (String.IsNullOrEmpty(token) == false)
            {
                string mydata = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl,
                    "api/Goods/getGoodsReportByPage?ownerId=" + ownerid + "&goodsId=" + goodsid
                    + "&tillDate=" + tillDate + "&page=" + page.ToString(),
                    token);

                if (string.IsNullOrEmpty(mydata) == false && mydata != "[]")
                {
                    list = JsonConvert.DeserializeObject<List<GoodsReportViewModel>>(mydata);
                }
            }

            return list;
        }

        /// <summary>
        /// Takes the same three filters as GetGoodsRemainRep, in the same query order, so a report
        /// and its total can be requested with identical arguments.
        /// </summary>
        public async Task<SummationReportViewModel> GetGoodsRemainRepSum(
              int? ownerid, int? goodsid, string tillDate
              )
        {
            var token = AccountService.Token;
            var summationReport = new SummationReportViewModel();

            if (String.IsNullOrEmpty(token) == false)
            {
                string mydata = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl,
                    "api/Goods/GetSummation?ownerId=" + ownerid + "&goodsId=" + goodsid
                    + "&tillDate=" + tillDate,
                    token);

                if (string.IsNullOrEmpty(mydata) == false && mydata != "[]")
                {
                    summationReport = JsonConvert.DeserializeObject<SummationReportViewModel>(mydata);
                }
            }

            // Also applied to the default object when there was no token or no data, so callers
            // get the same post-processing either way.
            return Tools.FixDecimalProperties<SummationReportViewModel>(summationReport);
        }
    }
}
