/*
 * Logs which screen the privacy link was clicked from, then opens a fixed URL. On Android it opens
 * in an in-app web view; on other platforms it opens in the system browser.
 */
using UnityEngine;
using TabTale.Plugins;
using strange.extensions.command.impl;

namespace TabTale.Zenmenia
{
	public class GameTermsOfUseButtonCommand : Command
	{
		IModalHandle 		mainMenuModal;
		
		[Inject]
		 public GamePluginManager pluginMgr { get; set;}
		
		[Inject]
		public GameData gameData{ get; set;}
		
		public override void Execute ()
		{
			string pPrivacyPolicyURL =  "https://publisher.example/terms_of_use_none_multiview.html"; 
			
			// Any scene other than Map is logged as Cover_Page.
			if(gameData.CurSceneID == GameSceneID.Map)
			{
				pluginMgr.LogEvent( "Map" , "Clicks" , "Privacy_Policy" );
			}else
			{
				pluginMgr.LogEvent( "Cover_Page" , "Clicks" , "Privacy_Policy" );
			}
			
			if (Application.platform == RuntimePlatform.Android)
			{
				EtceteraAndroid.showWebView(pPrivacyPolicyURL);
			}else
			{
				Application.OpenURL(pPrivacyPolicyURL);
			}
		}
	}
}
