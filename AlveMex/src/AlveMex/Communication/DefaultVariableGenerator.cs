/*
 * Adds nothing to BaseVariableGenerator, so all inherited behavior applies unchanged.
 */
using AlveMex.AutoGen;
using AlveMex.Data;

namespace AlveMex.Communication
{
    internal class DefaultVariableGenerator : BaseVariableGenerator
    {
    }
}
