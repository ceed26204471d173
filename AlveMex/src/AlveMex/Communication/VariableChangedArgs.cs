/*
 * Declares the handler signature that receives a sender and variable-change arguments.
 */
namespace AlveMex.Communication
{
    internal delegate void VariableChangedEventHandler(object sender, VariableChangedArgs e);
}
