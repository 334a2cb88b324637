/// <summary>
/// The buttons of the confirm purchase panel; PURCHASE_WITH_FLIES is the gold (valuta) button.
/// </summary>
public enum ConfirmPurchaseEvent
{
    PURCHASE_CANCEL,
    PURCHASE_WITH_FLIES,
    PURCHASE_WITH_MONEY
}
