/// <summary>
/// Mutable holder for a text, a CommandHandler and a BaseControl1, each exposed through a plain
/// get/set pair; nothing is validated, so each getter returns null until its setter has been
/// called.
/// </summary>
internal sealed class ControlContext
{
    private string m_Text;
    private CommandHandler m_Handler;
    private AlveMex.Data.BaseControl1 m_Control;

    public string GetText()
    {
        return m_Text;
    }

    public void SetText(string text)
    {
        m_Text = text;
    }

    public CommandHandler GetHandler()
    {
        return m_Handler;
    }

    public void SetHandler(CommandHandler handler)
    {
        m_Handler = handler;
    }

    public AlveMex.Data.BaseControl1 GetControl()
    {
        return m_Control;
    }

    public void SetControl(AlveMex.Data.BaseControl1 control)
    {
        m_Control = control;
    }
}
