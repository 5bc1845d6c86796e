/*
 * Keeps the player's progress and settings in one SaveData object and mirrors each property to its
 * own tag in one ES2 file. Start calls Load, which reads each tag or writes a default when it is
 * missing, grows the unit arrays to the current database, refreshes the volume sliders and raises
 * OnDataChange. Save writes the tags back and raises OnDataChange again. Load reads
 * MainMenu.Instance, so that instance must exist before this Start runs, and Instance is assigned
 * in Awake.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Audio;

public class SaveManager : MonoBehaviour {
	
	public delegate void d_saveEvent();
	
	public enum DataSet{Gold,Level,Units};
	
	private static SaveManager _instance;
	
	[SerializeField]private GameSetup _gameSetup;
	
	/// <summary>
	/// Every tag lives in this one file as the path plus "?tag=Name". Load and Save spell the tag
	/// names as literals equal to the constants below, so a rename must change both.
	/// </summary>
	private const string _savePath="banana.dat";
	
	private const string _goldPath="Gold";
	
	private const string _levelPath="Level";
	private const string _unitsPath="Units";
	private const string _upgradesPath="Upgrades";
	private const string _specialsPath="Specials";
	
	private const string _flagPath="Flag";
	
	private const string _musicPath="Music";
	private const string _sfxPath="Sfx";
	
	private const string _firstTimePath="FirstTime";
	private const string _lastAdPath="LastAd";
	private const string _noAdsPath="NoAds";
	
	private const string _interstitialAdCounterPath="InterstitialAdCounter";
	
	private SaveData _data=new SaveData();

	[Header("Settings")]
	[SerializeField]private Slider _musicSlider;
	[SerializeField]private Text _musicText;
	
	[SerializeField]private Slider _sfxSlider;
	[SerializeField]private Text _sfxText;

	[SerializeField]private RandomSfx _sfxTest;
	
	public static SaveManager Instance { get { return _instance; } }
	 
	public SaveData Data{get{return _data;}}

	/// <summary>
	/// Multicast callback raised after Load and after each Save; it is checked for null before it
	/// is invoked because it may have no subscribers.
	/// </summary>
	public d_saveEvent OnDataChange;

	
	#region RUNTIME
	void Awake()
	{
		_instance=this;
	}
	
	void Start()
	{
		Load();
	}
	
	void Load()
	{
		//CHECK IF SAVE EXISTS, IF NOT INITIATE SAVE PREFERENCES
		if (!ES2.Exists (_savePath)) {
			// Writes a marker tag when the file is absent, so a first run creates the file before
			// the per-tag checks.
			ES2.Save (true, _savePath + "?tag=init");
		}

		
		//GOLD
		if (ES2.Exists (_savePath + "?tag=Gold")) {
			_data.Gold = ES2.Load<int> (_savePath + "?tag=Gold");
		} else {
			// Only a fresh Gold tag with InfiniteMoney set starts at 1000000; otherwise the
			// default 0 is stored.
			if(MainMenu.Instance.Setup.InfiniteMoney)
				_data.Gold=1000000;

			ES2.Save (_data.Gold, _savePath + "?tag=Gold");
		}
		
		//LEVELS
		if (ES2.Exists (_savePath + "?tag=Level")) {
			_data.Level = ES2.Load<int> (_savePath + "?tag=Level");
		} else {
			ES2.Save (_data.Level, _savePath + "?tag=Level");
		}

		//UNITS
		if (ES2.Exists (_savePath + "?tag=Units")) {
			_data.Units = ES2.LoadArray<bool> (_savePath + "?tag=Units");


		} else {
			// Sized to the database, with the first UnlockedAtStart units owned; for example, 2
			// gives true, true, false and so on.
			_data.Units=new bool[_gameSetup.Database.Units.Length];
			//PRESET
			for(int i=0;i<_gameSetup.Database.UnlockedAtStart;i++){
				_data.Units[i]=true;
			}

			ES2.Save (_data.Units, _savePath + "?tag=Units");
		}

		//UPGRADES
		if (ES2.Exists (_savePath + "?tag=Upgrades")) {
			_data.Upgrades = ES2.LoadArray<int> (_savePath + "?tag=Upgrades");
		} else {

			_data.Upgrades=new int[_gameSetup.Database.Units.Length];

			ES2.Save (_data.Upgrades, _savePath + "?tag=Upgrades");
		}

		//SPECIALS
		if (ES2.Exists (_savePath + "?tag=Specials")) {
			_data.Specials = ES2.LoadArray<bool> (_savePath + "?tag=Specials");
		} else {
			_data.Specials=new bool[_gameSetup.Database.Specials.Length];

			ES2.Save (_data.Specials, _savePath + "?tag=Specials");
		}
		
		//FLAG
		if (ES2.Exists (_savePath + "?tag=Flag")) {
			_data.Flag = ES2.Load<int> (_savePath + "?tag=Flag");
		} else {
			
			// With no saved flag, MainMenu receives the database default before _data.Flag is
			// written.
			MainMenu.Instance.SetFlag(_gameSetup.Database.DefaultFlag);
			
			ES2.Save (_data.Flag, _savePath + "?tag=Flag");
		}
		
		//MUSIC
		if (ES2.Exists (_savePath + "?tag=Music")) {
			// Music, Sfx and FirstTime write no default when missing, so they keep the field
			// defaults of 0 and false until Save or SetFirstTime runs.
			_data.MusicVolume = ES2.Load<float> (_savePath + "?tag=Music");
		}
		
		//SFX
		if (ES2.Exists (_savePath + "?tag=Sfx")) {
			_data.SfxVolume = ES2.Load<float> (_savePath + "?tag=Sfx");
		}


		//FIRST TIME
		if (ES2.Exists (_savePath + "?tag=FirstTime")) {
			_data.NoFirstTime = ES2.Load<bool> (_savePath + "?tag=FirstTime");
		}
		

		//LAST AD
		if(ES2.Exists(_savePath+"?tag=LastAd"))
		{
			long binary = ES2.Load<long>(_savePath+"?tag=LastAd");
			print ("Long date: "+binary);

			// LastAd is stored as DateTime.ToBinary and rebuilt with FromBinary; a missing tag
			// saves the default DateTime.
			_data.LastAd = DateTime.FromBinary(binary);
			print ("Last ad: "+_data.LastAd);
		}else
		{
			ES2.Save<long>(_data.LastAd.ToBinary(), _savePath +"?tag=LastAd");
		}

		//NO ADS
		if (ES2.Exists (_savePath + "?tag=NoAds")) {
			_data.NoAds = ES2.Load<bool> (_savePath + "?tag=NoAds");
		} else {
			_data.NoAds=false;
			
			ES2.Save (_data.NoAds, _savePath + "?tag=NoAds");
		}


		//INTERSTITIAL AD COUnTER
		if (ES2.Exists (_savePath + "?tag=InterstitialAdCounter")) {
			_data.InterstitialAdCounter = ES2.Load<int> (_savePath + "?tag=InterstitialAdCounter");
		} else {
			_data.InterstitialAdCounter=0;
			
			ES2.Save (_data.InterstitialAdCounter, _savePath + "?tag=InterstitialAdCounter");
		}

		//PERFORM UPDATES
		Updates();
		
	
		UpdateUI();
		if(OnDataChange!=null)
			OnDataChange();
	}

	/// <summary>
	/// Grows Units and Upgrades when the database lists more units than the save, copying the old
	/// entries and leaving the new ones false and 0. For example, 5 saved and 7 in the database
	/// leaves indices 5 and 6 unowned. The grown arrays reach the file only on the next Save,
	/// because nothing here writes them.
	/// </summary>
	void Updates()
	{
		//INCREASE BOOLARRAY
		//OLD DATABASE
		if(MainMenu.Instance.Database.Units.Length> _data.Units.Length)
		{
			print ("Updating database");
			bool[] units=new bool[MainMenu.Instance.Database.Units.Length];
			int[] upgrades=new int[MainMenu.Instance.Database.Units.Length];
			
			for(int i=0;i<_data.Units.Length;i++)
			{
				units[i]=_data.Units[i];
				upgrades[i]=_data.Upgrades[i];
			}
			
			
			_data.Units=units;
			_data.Upgrades=upgrades;
		}
	}
	
	/// <summary>
	/// Rewrites every tag from _data except FirstTime, which only SetFirstTime writes; PlayerLevel,
	/// PlayerExp and DisplayBlood have no tag in either Load or Save.
	/// </summary>
	public void Save()
	{
		//SET ALL DATA IN FILE
		ES2.Save (_data.Gold, _savePath + "?tag=Gold");
		ES2.Save (_data.Level, _savePath + "?tag=Level");
		ES2.Save (_data.Units, _savePath + "?tag=Units");
		ES2.Save (_data.Upgrades, _savePath + "?tag=Upgrades");
		ES2.Save (_data.Specials, _savePath + "?tag=Specials");
		ES2.Save (_data.Flag, _savePath + "?tag=Flag");
		ES2.Save (_data.MusicVolume, _savePath + "?tag=Music");
		ES2.Save (_data.SfxVolume, _savePath + "?tag=Sfx");
		
		ES2.Save<long>(_data.LastAd.ToBinary(), _savePath +"?tag=LastAd");

		ES2.Save (_data.NoAds, _savePath + "?tag=NoAds");

		ES2.Save (_data.InterstitialAdCounter, _savePath + "?tag=InterstitialAdCounter");
		
		if(OnDataChange!=null)
			OnDataChange();
	}
	
	public void SetFirstTime()
	{
		// NoFirstTime is saved only here and not by Save, so a change to it needs this call to
		// persist.
		ES2.Save (_data.NoFirstTime, _savePath + "?tag=FirstTime");
	}
	#endregion
	
	#region  SAVE DATA
	/// <summary>
	/// Plain in-memory holder that SaveManager persists property by property through ES2 tags, not
	/// as one object.
	/// </summary>
	[Serializable]
	public class SaveData
	{
		[SerializeField]private int _gold;
		
		//LEVELS
		[SerializeField]private int _level;

		//PLAYER LEVEL	
		[SerializeField]private int _playerLevel;
		[SerializeField]private int _playerExp;

		//UNITS
		[SerializeField]private bool[] _units;

		
		[SerializeField]private int[] _upgrades;
		
		[SerializeField]private bool[] _specials;
		
		//FLAG
		[SerializeField]private int _flag;
		
		//SETTINGS
		//VOLUME
		[SerializeField]private float _musicVolume;
		[SerializeField]private float _sfxVolume;
		[SerializeField]private bool _displayBlood;

		[SerializeField]private bool _noFirstTime;

		[SerializeField] private DateTime _lastAd;
		[SerializeField] private bool _noAds;

		[SerializeField] private int _interstitialAdCounter;

		public int Gold
		{
			get
			{
				return _gold;
			}
			set
			{
				_gold=value;
			}
		}
		
		public int Level
		{
			get
			{
				return _level;
			}
			set
			{
				_level=value;
			}
		}

		#region PLAYER LEVEL
		public int PlayerLevel
		{
			get{return _playerLevel;}
			set{_playerLevel=value;}
		}

		public int PlayerExp
		{
			get{return _playerExp;}
			set{_playerExp=value;}
		}

		#endregion
		
		public bool[] Units
		{
			get
			{
				return _units;
			}
			set
			{
				_units=value;
			}
		}
		
		
		public int[] Upgrades
		{
			get
			{
				return _upgrades;
			}
			set
			{
				_upgrades=value;
			}
		}
		
		
		public bool[] Specials
		{
			get
			{
				return _specials;
			}
			set
			{
				_specials=value;
			}
		}
		
		public int Flag
		{
			get
			{
				return _flag;
			}
			set
			{
				_flag=value;
			}
		}
		
		public float MusicVolume
		{
			get
			{
				return _musicVolume;
			}
			set
			{
				_musicVolume=value;
			}
		}
		public float SfxVolume
		{
			get
			{
				return _sfxVolume;
			}
			set
			{
				_sfxVolume=value;
			}
		}

		public bool DisplayBlood
		{
			get
			{
				return _displayBlood;
			}
			set
			{
				_displayBlood=value;
			}
		}

		public bool NoFirstTime
		{
			get
			{
				return _noFirstTime;
			}
			set
			{
				_noFirstTime=value;
			}
		}

		public DateTime LastAd
		{
			get{return _lastAd;}
			set{_lastAd=value;}
		}
			

		public bool NoAds
		{
			get
			{
				return _noAds;
			}
			set
			{
				_noAds=value;
			}
		}

		public int InterstitialAdCounter
		{
			get
			{
				return _interstitialAdCounter;
			}
			set
			{
				_interstitialAdCounter=value;
			}
		}
	}
	#endregion
	
	
	#region PREFERECENCE BUTTONS
	
	/// <summary>
	/// Gold and Level return the stored value, while Units returns how many units are owned; for
	/// example, true, false, true gives 2.
	/// </summary>
	public int GetData(DataSet type)
	{
		int data=0;
		
		switch(type)
		{
		case DataSet.Gold:
			data=_data.Gold;
			break;
		case DataSet.Level:
			data=_data.Level;
			break;
		case DataSet.Units:
			int owned=0;
			for(int i=0;i<_data.Units.Length;i++)
			{
				if(_data.Units[i])
				{
					owned++;
				}
			}
			return owned;
		}
		
		return data;
	}
	
	
	public void SetMusic(float volume)
	{
		// Maps the volume linearly, so 0 gives -50 and 1 gives 0 on the mixer parameter named by
		// _musicPath; 0.8 gives -10 and the label shows 80.
		_gameSetup.Mixer.SetFloat(_musicPath,-50f+volume*50);
		if(_musicText)
			_musicText.text=((int)(volume*100)).ToString();

		_data.MusicVolume=volume;
		// Each call rewrites every tag and raises OnDataChange.
		Save();
		
	}
	public void SetSfx(float volume)
	{
		// The SFX parameter uses the same -50 + volume*50 mapping; this overload always plays a
		// test clip, subject to the RandomSfx rest time.
		_gameSetup.Mixer.SetFloat("SFX",-50f+volume*50);

		if(_sfxText)
			_sfxText.text=((int)(volume*100)).ToString();
		
		_data.SfxVolume=volume;
		Save();

		_sfxTest.Play();
		
	}
	
	public void SetSfx(float volume, bool playtest)
	{
		_gameSetup.Mixer.SetFloat("SFX",-50f+volume*50);
		
		if(_sfxText)
			_sfxText.text=((int)(volume*100)).ToString();
		
		_data.SfxVolume=volume;
		Save();
		// Works like the one-argument overload, except the test clip plays only when playtest is
		// true.
		if(playtest)
		{
			_sfxTest.Play();
		}
	}
	
	
	
	#endregion
	

	#region UI
	/// <summary>
	/// Pushes the stored volumes into the sliders, setting each only when it is assigned.
	/// </summary>
	public void UpdateUI()
	{
		if(_musicSlider)
			_musicSlider.value=_data.MusicVolume;
		if(_sfxSlider)
			_sfxSlider.value=_data.SfxVolume;
	}
	#endregion
}
