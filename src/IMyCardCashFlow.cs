/// <summary>
/// MyCard 金流: Init must run before PurchaseMyCard.
/// </summary>
public interface IMyCardCashFlow
{
    void Init(string securitykey, int game_id, int gametype, int db_id, string db_name, int gs_id, int accountType, string account, string character_name, bool test_server);

    void PurchaseMyCard(string NTD, string Product_Desc, string ServerName);
}
