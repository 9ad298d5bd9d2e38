/*
 * Sends the account number and balance to a Telegram chat whenever the balance changes between
 * ticks; OnStart sets the baseline, or the first tick compares against zero.
 */
namespace dorvoLin.Bots {
    public class NewBot: Bot {
        double oldbalance;
        double newbalance;


       [Parameter("Telegram ID")]
        public string CHAT_ID ="";

        [Parameter("Token API")]
        public string TOKEN = "YOUR_BOT_TOKEN";
        public void OnTick(){
            newbalance = Account.Balance;
            if(newbalance != oldbalance){
                var message = "Account Number: " +  Account.AccountId.ToString() + "\nBalance: " + Account.Balance.ToString();
                // The text is escaped so its newline survives the query string.
                string urlString = $"https://api.telegram.org/bot{TOKEN}/sendMessage?chat_id={CHAT_ID}&parse_mode=Markdown&text={System.Uri.EscapeDataString(message)}";
                using (var client=new System.Net.WebClient())
                {
                    System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls12;
                        client.DownloadString(urlString);

                }
            // Updated only after the send returns, so if the request throws, the next tick sends
            // again.
            oldbalance = newbalance;
            }
        }
        public void OnStart(){
            oldbalance = Account.Balance;
        }
        public void OnStop(){}
    }
}
