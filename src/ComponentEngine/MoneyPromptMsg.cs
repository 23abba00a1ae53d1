namespace ComponentEngine
{
    /// <summary>
    /// Money a unit has picked up, shown over it.
    /// </summary>
    public class MoneyPromptMsg : PromptMsg
    {
        public string value;

        public MoneyPromptMsg(int money)
        {
            value = money.ToString();

            msgType = EMsgType.EMoney;
        }
    }
}
