/*
 * Drives the song menu: a recycled scroll list, tab switching, store popups and rewarded-video
 * buttons. Row slots are 240 units apart, starting at y = -110. mapScrollItems maps each slot's y
 * to the RectTransform shown there, or to null. listSongItems holds the rows in use, and
 * listBufferSongItems holds spare rows parked off-screen. PressTab sets the tab's song range in
 * Core, and InitSongsUI then rebuilds the slots and fills the visible rows. After that, each
 * OnScrollViewChange call shifts the window by one row and recycles rows that fall outside it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic; 
public class Menu_GUI : MonoBehaviour {


	public GameObject song_item_ui;
	/// <summary>
	/// Rows currently placed in slots; its count is treated as the visible window size.
	/// </summary>
	public List<SongItem> listSongItems = new List<SongItem>();
	
	/// <summary>
	/// Spare rows. Rows that leave the window are parked here at y = 500, and OnScrollViewChange
	/// takes its next row from index 0.
	/// </summary>
	public List<SongItem> listBufferSongItems = new List<SongItem>();
	
	/*
	 * Переменная следит за размерами скрола, а также хранит id уже ранее созданных объектов для скролла 
	 * она так нужна в том слуае, если подымаемся из отрицательных значений размера скрола 
	 */
	Dictionary<int, RectTransform> mapScrollItems = new Dictionary<int, RectTransform>();



	//указатель на текущую обработанную ранее позицию скрола
	int lastScrollIndex = 0;

	[SerializeField]
	List<GameObject> listTabs = new List<GameObject>();
	
	public RectTransform content_screoll_ui;

	void Awake () {
	}

	int offset_songData;
	int result_index;
	[HideInInspector]
	public int id_tab_update_active = 0;
	public void OnScrollViewChange(Vector2 pos) 
	{ 
		// The first visible row index comes from the content offset. For example, y = 1000 gives
		// (1000 - 480) / 240 = 2 after truncation.
		int itemCountPos = (int)((content_screoll_ui.anchoredPosition.y - 480)/240);
		
		if(itemCountPos == lastScrollIndex || itemCountPos < 0) {
			return;
		}
		
		//дальше меню больше ничего нет 
		if(itemCountPos + listSongItems.Count > mapScrollItems.Count) {
			return;
		}
		
		// Each call moves lastScrollIndex by exactly one row, even if itemCountPos jumped further;
		// later calls catch up.
		bool isDown = lastScrollIndex > itemCountPos;
		int result_y = 0;

		result_index = 0;  
		
		if(!isDown) {
			lastScrollIndex ++;
			// Scrolling forward fills the row just below the window. For example, going 0 to 1
			// with 7 visible rows gives result_index 7, placed at 7 * -240 - 110 = -1790.
			result_y = ((lastScrollIndex - 1)*-240) -110;
			
			result_index = lastScrollIndex + listSongItems.Count - 1;

		} else {
			lastScrollIndex--;
			result_y = ((lastScrollIndex + listSongItems.Count)*-240) -110;

			result_index = lastScrollIndex;
		}
		
		offset_songData = Core.GetInstance().GetStoreOffsetFromId(result_index + Core.GetInstance().indexStart_song_tab);
		// On tab 0 the song index is result_index minus the store offset. On later tabs the offset
		// cancels out, so tab 1 (start 100) with result_index 7 reads listLoadedSongDatas[107].
		int offsetJump = Core.GetInstance().indexStart_song_tab > 0 ? offset_songData : 0;
		SongData dataOfSong = SongController.listLoadedSongDatas[result_index - offset_songData + Core.GetInstance().indexStart_song_tab + offsetJump];
		
		//проводим обработку добавления с конца
		RectTransform t = listBufferSongItems[0].GetComponent<RectTransform>();
		// Requires at least one spare row in the buffer.
		if(t != null) {
			SongItem songItem = listBufferSongItems[0];
			StoreData storeData = Core.GetInstance().GetStoreDataFromId(result_index + Core.GetInstance().indexStart_song_tab);
			// Store rows keep isOpen true and skip the song text, which is only filled when the
			// slot is not a crystal entry.
			songItem.IsCristals = storeData.isCristals;
			songItem.IsAds = storeData.isAds;
			songItem.isOpen = true;
			
			if(!storeData.isCristals) {
				songItem.id_song = dataOfSong.id_song;
				// Numbers are shown relative to the tab start, so each tab's numbering restarts at
				// 0.
				songItem.songNumber.text = (dataOfSong.id_song - Core.GetInstance().indexStart_song_tab).ToString();
				songItem.songNumberAds.text = (dataOfSong.id_song - Core.GetInstance().indexStart_song_tab).ToString();
				songItem.songName.text = dataOfSong.name_song;
				songItem.songNameAds.text = dataOfSong.name_song;
				songItem.songDesc.text = dataOfSong.name_singer;
				songItem.songDescAds.text = dataOfSong.name_singer;
				songItem.songPrice.text = dataOfSong.price_song.ToString();
				songItem.isOpen = dataOfSong.isOpen;
				songItem.InitStars(dataOfSong.stars);
				
				// The new marker appears only on a locked song with price 0.
				if(songItem.isOpen == false && dataOfSong.price_song == 0) {
					songItem.new_flag.SetActive(true);	
				}else {
					songItem.new_flag.SetActive(false);
				}
			}

			songItem.UpdateOpenStatus();

			
			
			if(!isDown) {
				mapScrollItems[result_y + (listSongItems.Count * -240)] = t;
				t.anchoredPosition = new Vector2(t.anchoredPosition.x, result_y + (listSongItems.Count * -240));

				listSongItems.Add(listBufferSongItems[0]);
				listBufferSongItems.RemoveAt(0);
			} else {
				// Scrolling back fills the row at the new lastScrollIndex, the top of the window.
				mapScrollItems[((lastScrollIndex )*-240) -110] = t;
				t.anchoredPosition = new Vector2(t.anchoredPosition.x, ((lastScrollIndex )*-240) -110);
				
				listSongItems.Add(listBufferSongItems[0]);
				listBufferSongItems.RemoveAt(0);
			}
			
			
		}
		
		//проводим обработку очисти лишних
		
		for(int i = 1 ;i < 10; i++) 
		{
			// The bounds checks keep the computed y among the keys built in InitSongsUI, because
			// the dictionary indexer throws on a missing key.
			if(lastScrollIndex - i >= 0) 
			{
					t = mapScrollItems[((lastScrollIndex - i )*-240) -110];
				
					if(t != null) {
						listBufferSongItems.Add(t.GetComponent<SongItem>());
						listSongItems.Remove(t.GetComponent<SongItem>());
						t.anchoredPosition = new Vector2(t.anchoredPosition.x, 500 );
						mapScrollItems[((lastScrollIndex - i )*-240) -110] = null;
					} 
				
			} 
			
			// Rows below the window are cleared starting from lastScrollIndex + 7, which assumes a
			// window of 7 rows.
			if((lastScrollIndex + 7 - 1 + i) < mapScrollItems.Count)
			{
					t = mapScrollItems[((lastScrollIndex + 7 - 1 + i)*-240) -110];
					if(t != null) {
						listBufferSongItems.Add(t.GetComponent<SongItem>());
						listSongItems.Remove(t.GetComponent<SongItem>());
						t.anchoredPosition = new Vector2(t.anchoredPosition.x, 500 );
						mapScrollItems[((lastScrollIndex + 7 - 1 + i)*-240) -110] = null;
					} 
			}
		}
		
	}
	
	public void UpdateMenu() 
	{
		for(int i = 0; i < listSongItems.Count; i++) 
		{
			SongItem songItem = listSongItems[i];
			// Redraws stars from each row's stored count without reloading song data.
			songItem.InitStars(songItem.count_open_stars);
		}
		
		for(int i = 0 ; i < Core.GetInstance().mc_MoveCamera.listBgs_borders_1.Count; i++) 
		{
			Core.GetInstance().mc_MoveCamera.listBgs_borders_1[i].gameObject.SetActive(false);
		}
		
		Core.GetInstance().UpdateScores();
	}
	
	
	
	
	
	//хит стор
	
	public GameObject heart_store_obj;
	public GameObject cristals_store_obj;
	public void Close_Store(int _id_store)
	{
		// Id 1 is the heart store; any other id means the crystal store.
		if(_id_store == 1) {
			heart_store_obj.SetActive(false);
		}else
		{
			cristals_store_obj.SetActive(false);
		}
	}
	
	public void Open_Store(int _id_store)
	{
		if(_id_store == 1) {
			
			// With unlimited hearts the heart store never opens.
			if(StaticUserData.IsHeartUnlim == true) {
				return;
			}
			
			heart_store_obj.SetActive(true);
		}else
		{
			cristals_store_obj.SetActive(true);
		}
	}
	
	public void ShowRevardedHeartVideo() {
		
		GoogleAdMobManager.GetInstance().ShowRewardedVideoAd(GoogleAdMobManager.RewardType.HEART);

	} 
	
	public void ShowRevardedCrystalsVideo() {
		
		GoogleAdMobManager.GetInstance().ShowRewardedVideoAd(GoogleAdMobManager.RewardType.CRYSTALS);


	} 
	
	public void InitSongsUI()
	{

		//приведем в порядок скролл
		mapScrollItems.Clear();
		
		// This reset offset gives itemCountPos (523.4 - 480) / 240 = 0.18, so 0, and filling
		// starts at the first slot.
		content_screoll_ui.anchoredPosition = new Vector2(-361, 523.4f);
		content_screoll_ui.sizeDelta = new Vector2(content_screoll_ui.sizeDelta.x, Core.GetInstance().sizeDelta_song_tab);
		


		lastScrollIndex = 0;


		List<SongItem> save = new List<SongItem>(listSongItems);

		listSongItems.Clear();

		// Spare rows are moved into the visible list until at most two remain in the buffer for
		// scrolling.
		while(listBufferSongItems.Count > 2) 
		{
				save.Add(listBufferSongItems[0]);
				listBufferSongItems.RemoveAt(0);
		}
		listSongItems = save;

		// One null slot per song in the tab: 101 slots gives keys -110, -350, … down to -24110.
		for(int i = 0 ; i < Core.GetInstance().indexFinish_song_tab_tab;i++) 
		{			
			if(i == 0) {
				mapScrollItems.Add(-110, null);
			} else
				 mapScrollItems.Add(-110  + (i * -240), null);
		}
		
		
		int itemCountPos = (int)((content_screoll_ui.anchoredPosition.y - 480)/240);
		
	
		for(int i = 0 ; i < listSongItems.Count; i++) 
		{
			
			
			int result_y = ((itemCountPos + i)*-240) -110;
			
			SongItem songItem = listSongItems[i];
			

			offset_songData = Core.GetInstance().GetStoreOffsetFromId(itemCountPos  + i + Core.GetInstance().indexStart_song_tab );
			StoreData storeData = Core.GetInstance().GetStoreDataFromId(itemCountPos  + i + Core.GetInstance().indexStart_song_tab );
			songItem.IsCristals = storeData.isCristals;
			songItem.IsAds = storeData.isAds;
			songItem.isOpen = true;
			
			if(!storeData.isCristals) {
				int offsetJump = Core.GetInstance().indexStart_song_tab > 0 ? offset_songData : 0;
				SongData dataOfSong = SongController.listLoadedSongDatas[itemCountPos  + i - offset_songData + Core.GetInstance().indexStart_song_tab + offsetJump];
				songItem.id_song = dataOfSong.id_song;
				songItem.songNumber.text = (dataOfSong.id_song - Core.GetInstance().indexStart_song_tab).ToString();
				songItem.songNumberAds.text = (dataOfSong.id_song - Core.GetInstance().indexStart_song_tab).ToString();
				songItem.songName.text = dataOfSong.name_song;
				songItem.songNameAds.text = dataOfSong.name_song;
				songItem.songDesc.text = dataOfSong.name_singer;
				songItem.songDescAds.text = dataOfSong.name_singer;
				songItem.songPrice.text = dataOfSong.price_song.ToString();
				songItem.isOpen = dataOfSong.isOpen;
				songItem.InitStars(dataOfSong.stars);
				
				if(songItem.isOpen == false && dataOfSong.price_song == 0) {
					songItem.new_flag.SetActive(true);	
				}else {
					songItem.new_flag.SetActive(false);
				}
			}

			songItem.UpdateOpenStatus();

			
			
			RectTransform result = mapScrollItems[result_y];
			// A row is placed only into an empty slot.
			if(result == null) {
				mapScrollItems[result_y] = listSongItems[i].GetComponent<RectTransform>();
				mapScrollItems[result_y].anchoredPosition = new Vector2(mapScrollItems[result_y].anchoredPosition.x,  result_y);
			}
		}
		
	}
	
	
	public void PressTab(int _id_tab) 
	{
		if(_id_tab == 0) {
			Core.GetInstance().indexStart_song_tab = 0;
			// Each tab sets its first song id, its slot count and its content height: tab 0 starts
			// at 0 with 101 slots, tab 1 at 100 with 100, and tab 2 at 200 with 84.
			Core.GetInstance().indexFinish_song_tab_tab = 101;
			Core.GetInstance().sizeDelta_song_tab = 24255;
		} else if(_id_tab == 1) {
			Core.GetInstance().indexStart_song_tab = 100;
			Core.GetInstance().indexFinish_song_tab_tab = 100;
			Core.GetInstance().sizeDelta_song_tab = 24255;
		} else if(_id_tab == 2) {
			Core.GetInstance().indexStart_song_tab = 200;
			Core.GetInstance().indexFinish_song_tab_tab = 84;
			Core.GetInstance().sizeDelta_song_tab = 20321;
		} 
		
		//активируем и деактивируем вкладки
		for(int i = 0 ; i < listTabs.Count; i++) {
			if(i == _id_tab) {
				// The selected tab's object is hidden and the others are shown.
				listTabs[i].SetActive(false);
			} else {
				listTabs[i].SetActive(true);
			}
		}
		
		if(id_tab_update_active == _id_tab) {
			id_tab_update_active = 0;
		}
		
		// Rebuilds the list for the new range, so the Core values must be set before this call.
		InitSongsUI();
		Core.GetInstance().UpdateScores();
	}
}
