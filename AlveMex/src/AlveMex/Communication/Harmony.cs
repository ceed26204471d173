/*
 * Attribute and category names whose unnumbered members are 0, 1, 2 in declaration order.
 */
namespace AlveMex.Communication
{
    enum HarmonyAttribute
    {
        on,
        function,
        state,
        supported_functions
    }
    enum HarmonyCategory
    {
        activity,
        device
    }
}
