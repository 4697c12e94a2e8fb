/// <summary>
/// One row of the song list in Core.listStoreDatas: a song's price, a gem row (isCristals) or a
/// song offered for a video (isAds).
/// </summary>
[System.Serializable]
public class StoreData
{
	public int price_item;

	public bool isCristals;

	public bool isAds;
}
