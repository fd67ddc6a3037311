public class UnitMoneyRootMgr
{
	/// <summary>
	/// The p_nType of a module gift money change.
	/// </summary>
	public static class E_CHANGE_MONEY_DIRECTION
	{
		public const int GIVE_MONEY = 2;
	}
}
