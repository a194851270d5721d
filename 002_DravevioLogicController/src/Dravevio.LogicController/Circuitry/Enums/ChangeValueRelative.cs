/*
 * Selectable relative change steps. Each member's number is its position in the list, from 0 to
 * 22, not the amount in its name, so inserting a member mid-list shifts every later value.
 */
namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// The selectable relative change values
    /// </summary>
    public enum ChangeValueRelative
    {
        Relative_01 = 0,
        Relative_02 = 1,
        Relative_05 = 2,
        Relative_1 = 3,
        Relative_2 = 4,
        Relative_3 = 5,
        Relative_4 = 6,
        Relative_5 = 7,
        Relative_6 = 8,
        Relative_7 = 9,
        Relative_8 = 10,
        Relative_9 = 11,
        Relative_10 = 12,
        Relative_11 = 13,
        Relative_12 = 14,
        Relative_13 = 15,
        Relative_14 = 16,
        Relative_15 = 17,
        Relative_16 = 18,
        Relative_17 = 19,
        Relative_18 = 20,
        Relative_19 = 21,
        Relative_20 = 22
    }
}
