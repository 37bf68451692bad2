namespace ReportApp.Models
{
    /// <summary>
    /// The access codes the server checks (UserGroup/CheckCSAccess), one a report.
    /// </summary>
    public enum UserAccess
    {
        ReceiptKardex = 0,
        DispatchKardex = 1,
        ReceiptAbstract = 2,
        DispatchAbstract = 3,
        ReceiptByDate = 4,
        DispatchByDate = 5,
        GoodsRemainRep = 6,
        OwnerPartyOrder = 7
    }
}
