/// <summary>Does nothing with its argument (a call kept where the designer once did work).</summary>
static class EmptyActions
{
    public static void NoOp(object value)
    {
    }
}
