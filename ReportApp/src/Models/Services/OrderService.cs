/*
 * Fetches owner party order goods-remain reports page by page, their sum and the min/max order
 * dates, with the same token check, authenticated request and empty or "[]" fallback as the
 * dispatch reports.
 */
using Newtonsoft.Json;
using ReportApp.Class;
using ReportApp.Services;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace ReportApp.Models.Services
{
    class OrderService
    {
        public async Task<List<OwnerPartyOrderGoodsRemainViewModel>> GetOwnerPartyOrderRepByPage(int ownerid, string tillDate, int page)
        {
            string token = AccountService.Token;
            var OwnerPartyOrder = new List<OwnerPartyOrderGoodsRemainViewModel>();
            if (!String.IsNullOrEmpty(token))
            {
                // Only tillDate filters this report; no fromDate is sent.
                var data = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl, "api/Order/GetOwnerPartyOrderGoodsRemainReportByPage?ownerId=" + ownerid + "&tillDate=" + tillDate + "&page=" + page, token);
                if (!String.IsNullOrEmpty(data) && data != "[]")
                {
                    OwnerPartyOrder = JsonConvert.DeserializeObject<List<OwnerPartyOrderGoodsRemainViewModel>>(data);
                }
            }
            return OwnerPartyOrder;
        }

        public async Task<OwnerPartyOrderGoodsRemainViewModel> GetOwnerPartyOrderRepSum(int ownerid, string tillDate)
        {
            string token = AccountService.Token;
            var ownerPartyOrderGoodsRemain = new OwnerPartyOrderGoodsRemainViewModel();
            if (!String.IsNullOrEmpty(token))
            {
                var data = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl, "api/Order/GetOwnerPartyOrderGoodsRemainSum?ownerId=" + ownerid + "&tillDate=" + tillDate, token);
                if (!String.IsNullOrEmpty(data) && data != "[]")
                {
                    ownerPartyOrderGoodsRemain = JsonConvert.DeserializeObject<OwnerPartyOrderGoodsRemainViewModel>(data);
                }
            }
            // The sum comes back as a single OwnerPartyOrderGoodsRemainViewModel rather than a
            // separate sum type, with all-zero decimal fractions trimmed, e.g. 20.000 becomes 20.
            return ownerPartyOrderGoodsRemain.FixDecimalProperties();
        }

        public async Task<DateViewModel> GetMaxMinDate()
        {
            string token = AccountService.Token;
            // A missing token or empty reply returns this object untouched, skipping the maxDate
            // reformat.
            var maxMinDate = new DateViewModel();
            if (!String.IsNullOrEmpty(token))
            {
                var data = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl, "api/Order/SendMaxMinDate", token);
                if (!String.IsNullOrEmpty(data) && data != "[]")
                {
                    maxMinDate = JsonConvert.DeserializeObject<DateViewModel>(data);
                    // Turns maxDate from eight digits into slashed form, e.g. "14020307" becomes
                    // "1402/03/07"; minDate is left as sent, and a null or shorter maxDate throws.
                    maxMinDate.maxDate = String.Format("{0}/{1}/{2}", maxMinDate.maxDate.Substring(0, 4), maxMinDate.maxDate.Substring(4, 2), maxMinDate.maxDate.Substring(6, 2));
                }
            }
            return maxMinDate;
        }

    }
}
