/*
 * Unit-checks the Tools helpers: conversion between Gregorian dates and Persian date strings, and
 * normalization of text and numbers. It also checks the service rule that a missing or refused
 * token, or an empty reply, yields empty lists or objects instead of null. The service tests point
 * AccountService.baseUrl at the fixture's stub API. They run in the phone collection because that
 * static state is shared with the screen tests.
 */
using System;
using ReportApp.Class;
using ReportApp.Services;
using Xunit;

namespace ReportApp.Tests
{
    public class ToolsTests
    {
        [Fact]
        public void PersianDatesGoToStringsAndBack()
        {
            var day = new DateTime(2024, 3, 24);
            // 24 March 2024 is 5 Farvardin 1403, written as year then two-digit month and day:
            // 14030105.
            Assert.Equal("14030105", Tools.GenPersianDateString(day));
            Assert.Null(Tools.GenPersianDateString(null));
            // GenGreDate accepts the date with or without slashes.
            Assert.Equal(day, Tools.GenGreDate("1403/01/05"));
            Assert.Equal(day, Tools.GenGreDate("14030105"));
            Assert.Equal("1403/01/05", "14030105".getStringToDate());
            // Empty and null inputs both give an empty string rather than throwing.
            Assert.Equal("", "".getStringToDate());
            Assert.Equal("", ((string)null).getStringToDate());
        }

        [Fact]
        public void TextTakesTheServersYehAndNumbersTheirShortForm()
        {
            // FixText trims and swaps the Persian yeh for the Arabic one the server uses.
            Assert.Equal("علي", " علی ".FixText());
            // fixDecNumber drops an all-zero fraction but keeps 7.50 with both places.
            Assert.Equal("7", 7.000m.fixDecNumber().ToString());
            Assert.Equal("7.50", 7.50m.fixDecNumber().ToString());
            Assert.True("42".isNumeric());
            // An 11-digit string counts as not numeric, as does text.
            Assert.False("12345678901".isNumeric());
            Assert.False("خطا".isNumeric());
        }
    }

    /// <summary>A missing token, a refused call or an empty "[]" reply gives an empty list or object, never null.</summary>
    [Collection("phone")]
    public class ServiceConventionTests
    {
        readonly Api api;

        public ServiceConventionTests(Api api)
        {
            this.api = api;
            // baseUrl is static and the failure test changes it, so each instance points it back
            // at the stub.
            AccountService.baseUrl = api.Url;
        }

        [Fact]
        public async System.Threading.Tasks.Task EmptyRepliesGiveEmptyResults()
        {
            // With no token, lists come back empty, the logged-in user is still a non-null object
            // and access to code 0 is denied.
            AccountService.Token = null;
            Assert.Empty(await new OwnerService().GetOwners());
            Assert.Empty(await new GoodsService().GetGoods());
            Assert.NotNull(await AccountService.GetUserLogined());
            Assert.False(await AccountService.CheckUserAccess(0));

            // With a token the server refuses, the remain sum reads 0 and the max date is null
            // inside a non-null result.
            AccountService.Token = "not-a-token";
            Assert.Empty(await new OwnerService().GetOwners());
            Assert.Equal(0, (await new GoodsService().GetGoodsRemainRepSum(null, null, "14030101")).sumQuantity);
            Assert.Null((await new ReceiptService().GetMaxMinDate()).maxDate);

            // With a real token, a search matching nothing gives an empty list and an empty search
            // gives the stub's 3 owners; the token is cleared afterwards so later tests start
            // without it.
            AccountService.Token = (await JsonMethods.GetAuthToken(api.Url + "token", "admin", "admin123")).access_Token;
            Assert.Empty(await new OwnerService().SearchOwner("nobody"));
            Assert.Equal(3, (await new OwnerService().SearchOwner("")).Count);
            AccountService.Token = null;
        }
    }
}
