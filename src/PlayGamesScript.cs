/*
 * Keeps level progress, the list of LevelsData held in SaveManager.Instance.ChaptersData, in step
 * with a Google Play Games saved game named by SAVE_NAME. LoadData and SaveDataToCloud open the
 * same slot with manual conflict resolution and differ only in isSaving, which OnSavedGameOpened
 * reads to choose between reading the slot and committing to it. Read bytes go through
 * StringToGameData, which compares chapter counts and then the last chapter's level counts to
 * decide whether to overwrite local progress or upload it. When the slot has a conflict, the side
 * with more chapters is kept, and the original wins a tie.
 */
using System;
using System.Text;
using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine;
using GooglePlayGames.BasicApi.SavedGame;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

public class PlayGamesScript : MonoBehaviour
{
    public static PlayGamesScript Instance { get; private set; }
    private const string SAVE_NAME = "GPGS";
    /// <summary>
    /// PlayerPrefs key: 1 means no non-empty cloud payload has been parsed yet, 0 means one has,
    /// and Start only initializes on its own when the value is 0.
    /// </summary>
    private const string IsFirstTimeGPGS = "IsFirstTimeGPGS";
    
    /// <summary>
    /// Shared between the two open calls and OnSavedGameOpened, so its value when the callback runs
    /// decides whether the slot is read or written.
    /// </summary>
    private bool isSaving;
    private bool isCloudDataLoaded;
    
    /// <summary>
    /// Raised with progress text at each step, and null-checked before every raise.
    /// </summary>
    public event Action<string> DebugMessageEvent;
    /// <summary>
    /// Raised after SaveLocal replaces local progress with the cloud list.
    /// </summary>
    public event Action DataSavedLocalEvent;
    
    void Awake()
    {
	    Instance = this;
    }
	
    void Start ()
    {
	    // On the first run the missing key is set to 1, so the check below skips GPGSInit; that
	    // method is public so it can be started on demand until the flag drops to 0.
	    if(!PlayerPrefs.HasKey(IsFirstTimeGPGS))
		    PlayerPrefs.SetInt(IsFirstTimeGPGS, 1);
	    if(PlayerPrefs.GetInt(IsFirstTimeGPGS) == 0)
			GPGSInit();
    }

    public void GPGSInit()
    {
        // Saved games must be enabled here, or the SavedGame calls in LoadData and SaveDataToCloud
        // cannot be used.
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.Activate();
    
        SignIn();
    }
    
    private void SignIn()
    {
        // The success flag is ignored; LoadData checks authentication itself, so a failed sign-in
        // ends there.
        Social.localUser.Authenticate((bool success) => 
        {		
            LoadData();
        });
    }
    
    private string GameDataToString()
    {

        return JsonHelper.ToJson(SaveManager.Instance.ChaptersData);
    }


    private void StringToGameData(string cloudData)
    {
        if(DebugMessageEvent != null)
        	DebugMessageEvent("string to game data");
        var chaptersData = SaveManager.Instance.ChaptersData;
        // An empty slot with local progress gets that progress uploaded; the first-time flag is
        // left unchanged.
        if(cloudData == string.Empty)
        {
            isCloudDataLoaded = true;
            if(DebugMessageEvent != null)
            	DebugMessageEvent("cloudData is empty and progress is null");
            if(chaptersData != null)
                SaveDataToCloud();
            return;
        }
        var cloudList = JsonHelper.FromJson<LevelsData>(cloudData);
        if(DebugMessageEvent != null)
         	DebugMessageEvent("cloudList.Count:"+cloudList.Count);
         	
        // The flag is cleared only once a non-empty payload is parsed, so later launches
        // initialize in Start.
        if(PlayerPrefs.GetInt(IsFirstTimeGPGS) == 1)
      	  PlayerPrefs.SetInt(IsFirstTimeGPGS, 0);

        // Example: cloud has 3 chapters and local has 2, so local is overwritten. If both have 3,
        // the last chapter's LevelsState counts decide: cloud 5 against local 4 means SaveLocal.
        // When everything is equal, nothing is written.
        if(chaptersData == null)
        {
            SaveLocal(cloudList);
            
        }else if(cloudList.Count > chaptersData.Count)
        {
            SaveLocal(cloudList);

				  if(DebugMessageEvent != null) 	
						DebugMessageEvent("cloud data > chapters data");
        }
        else if(chaptersData.Count > cloudList.Count)
        {
	        if(DebugMessageEvent != null)
        		DebugMessageEvent("ChaptersData.Count > cloudList.Count");
            SaveDataToCloud();
        }else if(cloudList[cloudList.Count-1].LevelsState.Count > chaptersData[chaptersData.Count-1].LevelsState.Count)
        {
	        SaveLocal(cloudList);      
	        if(DebugMessageEvent != null)
        		DebugMessageEvent("cloud levels > local levels");
        }else if(chaptersData[chaptersData.Count-1].LevelsState.Count > cloudList[cloudList.Count-1].LevelsState.Count)
        {
            SaveDataToCloud();
        	if(DebugMessageEvent != null)
        		DebugMessageEvent("local levels > cloud levels");
        }
        isCloudDataLoaded = true;
    }
    
    public void LoadData()
    {
        if(Social.localUser.authenticated)
        {
			// False routes the open callback to LoadGame.
			isSaving = false;
            ((PlayGamesPlatform) Social.Active).SavedGame.OpenWithManualConflictResolution(SAVE_NAME,
                DataSource.ReadCacheOrNetwork, true,
                ResolveConflict,
                OnSavedGameOpened);
        }
    }
    
    private void LoadLocal()
    {
    }
    
    public void SaveDataToCloud()
    {
        if(Social.localUser.authenticated)
        {

	        if(DebugMessageEvent != null)        
        		DebugMessageEvent("user auth for save");

			// True routes the open callback to SaveGame, which commits the current ChaptersData.
			isSaving = true;
            ((PlayGamesPlatform) Social.Active).SavedGame.OpenWithManualConflictResolution(SAVE_NAME,
                DataSource.ReadCacheOrNetwork, true,
                ResolveConflict,
                OnSavedGameOpened);
        }
    }
    
    private void SaveLocal(List<LevelsData> cloudList)
    {
        // Writes to local storage first, then points the in-memory progress at the same list.
        SaveGameSystem.SaveGame(new Saves(){ ChaptersData = cloudList }, Tags.SAVE_NAME);
        SaveManager.Instance.ChaptersData = cloudList;

        if(DataSavedLocalEvent != null)
        	DataSavedLocalEvent();
    }

    private void ResolveConflict(IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData,
			ISavedGameMetadata unmerged, byte[] unmergedData)
	  {
	      if(DebugMessageEvent != null)
        	DebugMessageEvent("ResolveConflict");

	      // If one side has no data, the other side's metadata is chosen.
	      if (originalData == null)
	      {
	          resolver.ChooseMetadata(unmerged);
	      }
	      else if (unmergedData == null)
	      {
	          resolver.ChooseMetadata(original);
	      }
	      else
	      {   
	          // Both sides are decoded as ASCII JSON and only their chapter counts are compared;
	          // for example, original 4 against unmerged 3 keeps the original.
	          string original_data = Encoding.ASCII.GetString(originalData);
	          string unmerged_data = Encoding.ASCII.GetString(unmergedData);
              var origList = JsonHelper.FromJson<LevelsData>(original_data);
              var unmergedList = JsonHelper.FromJson<LevelsData>(unmerged_data);
              
	          if(DebugMessageEvent != null)
	          	DebugMessageEvent("orig:"+origList.Count+" unmerge:"+unmergedList.Count);

              if (origList.Count > unmergedList.Count)
              {
                  resolver.ChooseMetadata(original);
              }	
              else if(unmergedList.Count > origList.Count)
              {
                 resolver.ChooseMetadata(unmerged);    
              }
              else 
              {
                 // Equal progress on both sides: keep the original.
                 resolver.ChooseMetadata(original);
              }
          }
	  }
      
      private void OnSavedGameOpened(SavedGameRequestStatus status, ISavedGameMetadata game)
	  {
	      if(status == SavedGameRequestStatus.Success)
	      {
	          if(DebugMessageEvent != null)
	          	DebugMessageEvent("Success " + isSaving);
	          if(!isSaving)
	          { 
			        LoadGame(game);            
            }else	
            {
	            SaveGame(game);
            }
	      }
	      else
	      {
	          if(DebugMessageEvent != null)
	          	DebugMessageEvent("Fail");
	          // A failed open during a save only raises the debug message.
	          if(!isSaving)    
	       	    LoadLocal();
	      }
	  }


    private void LoadGame(ISavedGameMetadata game)
    {
    	if(DebugMessageEvent != null) 
	        DebugMessageEvent("LoadGame");
		((PlayGamesPlatform) Social.Active).SavedGame.ReadBinaryData(game, OnSavedGameDataRead);			
    }
    
    private void SaveGame (ISavedGameMetadata game) {
        	// Progress is serialized when the slot opens, not when SaveDataToCloud was called.
        	string stringToSave =  GameDataToString();
        	byte[] dataToSave = Encoding.ASCII.GetBytes(stringToSave );

            SavedGameMetadataUpdate updatedMetadata;
            SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();
            // An empty metadata update, so only the data bytes change.
            updatedMetadata = builder.Build();
            ((PlayGamesPlatform) Social.Active).SavedGame.CommitUpdate(game, updatedMetadata, dataToSave, OnSavedGameDataWritten);  
            // Raised as soon as the commit is issued, before OnSavedGameDataWritten reports the
            // actual status.
            if(DebugMessageEvent != null)  
            	DebugMessageEvent("Data succesfully uploaded to the cloud");      
    }
    
     private void OnSavedGameDataRead (SavedGameRequestStatus status, byte[] savedData) {
    	if(DebugMessageEvent != null)    
	    	DebugMessageEvent("SavedGameDataRead:" + status);
		if(status == SavedGameRequestStatus.Success)
		{
          string loadedString;
		  // Zero-length data maps to an empty string, so StringToGameData takes its empty-slot
		  // branch.
		  if(savedData.Length == 0)
          {
		     loadedString = string.Empty;

          }else{
		     loadedString = Encoding.ASCII.GetString(savedData);
	      }

		  if(DebugMessageEvent != null)
		      DebugMessageEvent("savedData.Length =" + savedData.Length + " cloud string:" + (loadedString == string.Empty ? "empty" : loadedString == null ? "null" : loadedString));

		  StringToGameData(loadedString);
		}
    }
      /// <summary>
      /// Only reports the write status; there is no retry.
      /// </summary>
      private void OnSavedGameDataWritten (SavedGameRequestStatus status, ISavedGameMetadata game) {
    	if(DebugMessageEvent != null)    
	    	DebugMessageEvent("data written "+status);
    }
}
