/*
 * Drives name entry and the start of play after login. The constructor subscribes OnReciveData to
 * GameTcpClient and leaves IsCanStart false through showSignInBox, which lets StartGame run once.
 * CheckName sends the chosen name. The reply with id 1108 either stores the name and calls
 * StartGame or shows the error text. StartGame picks a free colonize station, has the view fly a
 * ship to it and sends a request; replies 1095 and 1074 switch to the main screen and mark a
 * station as defending home.
 */
using UnityEngine;
using EZData;
using TorleVan.Effect;
using TorleVan.Net;
using TorleVan.UI;
using TorleVan.Utils;

public class Login_Model : UIModel
{
	private Login_View view;
	
	public Login_Model(Login_View view)
    {
        this.view = view;
		GameTcpClient.onReciveData += OnReciveData;
		// IsCanStart is set true here and then false by showSignInBox, so StartGame is allowed to
		// run once construction ends.
		IsCanStart = true;
		CanStart = false;
		InWait = false;
		// The input starts from the current role name, which may be empty.
		InputName = Player.player.roleName;
		showSignInBox();
    }

	private readonly Property<bool> _privateCanStartProperty = new Property<bool>();
	
	private readonly Property<bool> _privateIsCanStartProperty = new Property<bool>();
	
	private readonly Property<bool> _privateInLoginProperty = new Property<bool>();
	
	private readonly Property<string> _privateInputNameProperty = new Property<string>();
	
	private readonly Property<bool> _privateInWaitProperty = new Property<bool>();
	
	private readonly Property<string> _privateErroMsgProperty = new Property<string>();

	public Property<bool> CanStartProperty
	{
		get {return _privateCanStartProperty;}
	}
	
	public bool CanStart
	{
		get {return CanStartProperty.GetValue();}
		set{CanStartProperty.SetValue(value);}
	}
	
	public Property<bool> IsCanStartProperty
	{
		get {return _privateIsCanStartProperty;}
	}
	
	public bool IsCanStart
	{
		get {return IsCanStartProperty.GetValue();}
		set{IsCanStartProperty.SetValue(value);}
	}
	
	public Property<bool> InLoginProperty
	{
		get {return _privateInLoginProperty;}
	}
	
	public bool InLogin
	{
		get {return InLoginProperty.GetValue();}
		set{InLoginProperty.SetValue(value);}
	}
	
	public Property<string> InputNameProperty
	{
		get {return _privateInputNameProperty;}
	}
	
	public string InputName
	{
		get {return InputNameProperty.GetValue();}
		set{InputNameProperty.SetValue(value);}
	}

	public Property<bool> InWaitProperty
	{
		get {return _privateInWaitProperty;}
	}
	
	public bool InWait
	{
		get {return InWaitProperty.GetValue();}
		set{InWaitProperty.SetValue(value);}
	}

	public Property<string> ErroMsgProperty
	{
		get {return _privateErroMsgProperty;}
	}
	
	public string ErroMsg
	{
		get {return ErroMsgProperty.GetValue();}
		set{ErroMsgProperty.SetValue(value);}
	}
    
    public void showSignInBox()
    {
        IsCanStart = false;
    }
	
	private void OnReciveData(short id, ByteBuffer data)
	{
		if (id == 1095)	// 请求恢复扫图
		{
			// Only a true flag starts the fade; enterSpaceStation runs inside the callback given
			// to CameraFade, not straight away.
			if (data.readBool())
			{
				CameraFade.StartAlphaFade(Color.black,false,5.0f,5.0f,() =>
				                          {
					enterSpaceStation();
				});
			}
		}
		else if (id == 1108)
		{
			// Clears the wait state set by CheckName for both outcomes. The payload is read in
			// order: a success flag, then a UTF string that is the accepted name on success or the
			// error text on failure.
			InWait = false;
			if (data.readBool())
			{
				view.closeInput();
				ErroMsg = string.Empty;
				// The accepted name goes to both the status bar and the player, and StartGame is
				// called only after CanStart is set.
				StatusBar_Model.PlayerName = Player.player.roleName = data.readUTF();
				CanStart = true;
				StartGame();
				if (GameComponent.LOAD_PLATFORM_TYPE == LoadPlatformType.RALLETO_IOS)
                {
                    string uid = PlayerPrefs.GetString(Tag.USER_ID);
                    TalkingManager._doCreateRoleComm(uid, Player.player.UserId, Player.player.roleName);
                    TalkingManager._doRoleLoginComm(uid, Player.player.UserId, Player.player.roleName, Player.player.Level.ToString());
				}
                else if (GameComponent.LOAD_PLATFORM_TYPE == LoadPlatformType.IOS)
                {
                    TalkingManager._onLoginTalking(Player.player.UserId);
                }
				// This check is separate from the chain above, so the IOS load platform gets both
				// _onLoginTalking and registerRoleFB.
				if (GameComponent.LOAD_PLATFORM_TYPE == LoadPlatformType.IOS
                    || GameComponent.LOAD_PLATFORM_TYPE == LoadPlatformType.GOOGLE
                    || GameComponent.LOAD_PLATFORM_TYPE == LoadPlatformType.AR_IOS
                    || GameComponent.LOAD_PLATFORM_TYPE == LoadPlatformType.AR_ANDROID)
				{
					TalkingManager.registerRoleFB();	// 发送角色注册信息
				}
			}
			else
			{
				ErroMsg = data.readUTF();
				UIManager.popWarning(ErroMsg);
			}
		}
		else if (id == 1074)
		{
			if (data.readBool())
			{
				// The station UID follows the flag; an unknown UID is only logged and changes
				// nothing.
				int colonizeShopUID = data.readInt();
				ColonizeStation colonizeStation = Player.player.getColonizeStationByUID(colonizeShopUID);
				if (colonizeStation != null)
				{
					colonizeStation.state = ColonizeStation.State.DEFEND_HOME;
					
					// Turns the home planet collider back on after Login_View.viewPlanet turned it
					// off.
					view.HomePlanet.gameObject.GetComponent<Collider>().enabled = true;
				}
				else
				{
					Debug.Log("ColonizeShip UID err:" + colonizeShopUID);
				}
			}
		}
	}
	
	private void enterSpaceStation()
    {
		SpaceStationBehaviour.spaceStation.refreshColonizeShipPort();
		UIManager.switchTo(UiTag.MainScreen);
    }
	
	public void CheckName()
	{
		// An empty name sets the error, refocuses the input and sends nothing, so InWait stays
		// false.
		if (string.IsNullOrEmpty(InputName))
		{
			ErroMsg = Localization.Get("noInputAnything");
			view.inputBox.isSelected = true;
			return;
		}
		
		// InWait stays true until the 1108 reply arrives.
		InWait = true;
		ByteBuffer byteBuffer = new ByteBuffer();
		byteBuffer.writeShort(3015);
		byteBuffer.writeByte_(2);
		byteBuffer.writeUTF(InputName);
		GameTcpClient.Send(byteBuffer);
	}
	
	public void StartGame()
	{
		// Runs once only. If no FREE station is found, IsCanStart is set back to false, so a retry
		// runs again.
		if (IsCanStart == false)
		{
			IsCanStart = true;
			
			// 寻找闲置的行星
			ColonizeStation colonizeStation = Player.player.getColonizeStationByState(ColonizeStation.State.FREE);
			if (colonizeStation == null)
			{
				UIManager.popWarning("no_free_colonizeShip");
				IsCanStart = false;
				return;
			}
			
			// The ship jump and the request happen only once a free station has been found.
			view.ColonialShipJump(colonizeStation);
			
			// 发送请求复原地图状态
			ByteBuffer byteBuffer = new ByteBuffer();
			byteBuffer.writeShort(3002);
			byteBuffer.writeByte_(5);
			GameTcpClient.Send(byteBuffer);
		}
	}
}
