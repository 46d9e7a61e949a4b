/*
 * IDs reported for clicked buttons. Common buttons use small fixed numbers, and custom entries are
 * named only for 101 to 110.
 */
namespace IXDEFEN.TaskDialogs
{
    public enum TaskDialogButtonID
    {
        Ok = 1,
        Yes = 6,
        No = 7,
        Cancel = 2,
        Retry = 4,
        Close = 8,
        Custom1 = 101,
        Custom2 = 102,
        Custom3 = 103,
        Custom4 = 104,
        Custom5 = 105,
        Custom6 = 106,
        Custom7 = 107,
        Custom8 = 108,
        Custom9 = 109,
        Custom10 = 110
    }
}
