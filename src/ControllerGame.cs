/*
 * Runs one round of a hidden-object level. Start reads the level's map and text resources, places
 * the scene sprites, and fills a bottom panel with up to five icons or six text labels taken from
 * a shuffled queue of objects to find. Each panel entry is a fresh copy of the mode prefab that
 * shares its HiddenObjectData with the scene object, and data.ho points back to that scene object.
 * Taps, hints and bombs clear panel slots and refill them from objectsToFind, counting found items
 * until ITEMS_TO_FIND is reached. Refresh ticks a countdown once a second. isPaused and
 * isBombCounter freeze the timer, and isPaused also blocks taps and hints.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using Object = UnityEngine.Object;

public class ControllerGame : MonoBehaviour {
	
	
	/// <summary>
	/// A nonzero value set in the Inspector replaces the difficulty-based count of items to find;
	/// Constants.DEBUG_SELECT overrides both.
	/// </summary>
	public  int items_to_find;
	
	    /// <summary>
	    /// Rest height of panel icons in modes 1, 2 and 5; the text layout of modes 3 and 4 uses
	    /// the two rows targetY34_1 and targetY34_2 across the columns itemX1 to itemX3.
	    /// </summary>
	    private const float targetY125 = 10f;
	
	    private const float targetY34_1=28f;
	
		private const float targetY34_2=-1f;
		
	
		private const float itemX1 = 20f;
		
		private const float itemX2 = 235f;
		
		private const float itemX3 = 450f;
		
		/// <summary>
		/// Icons are shrunk to fit a box of this size, and itemDX spaces the icon slots, so slot 4
		/// sits at x 480.
		/// </summary>
		private const float itemHeight=50f;
		
		private const float itemDX=120f;
	
	
	

	
	private bool showNumbers = false;
	
	/// <summary>
	/// When set, Start builds the level from the four debug fields below instead of from
	/// ExchangeData.
	/// </summary>
	public bool debug=false;
	public int debugIndex=1;
	public int debugLevel=1;
	public int debugMode=1;
	public int debugSide=1;
	
	public GameObject taxesPrefab;
	public GameObject hiddenObjectPrefab;
	
	public GameObject prizeObjectPrefab;
	public GameObject staticObjectPrefab;
	public GameObject killPrefab;
	public GameObject hiddenObjectMode1Prefab;
	public GameObject hiddenObjectMode2Prefab;
	public GameObject hiddenObjectMode3Prefab;
	public GameObject hiddenObjectMode4Prefab;
	
	
	public DialogPaused dialogPaused;
	public DialogSuccess dialogSuccess;
	public DialogTimesUp dialogTimesUp;
	
	public Transform parent;
	public Transform bottomPanelParent;
	
	public tk2dTextMesh textTimer;
	
	public Progressor progressor;

	public Shader shaderDiffuse;
	public DraggablePanel panel;
	public GameObject lights;
	public tk2dTextMesh textDebug;
	
	
	
	
	/// <summary>
	/// Chosen in Start from level.mode, with mode 5 reusing the mode 1 prefab; every panel entry is
	/// an instance of it.
	/// </summary>
	private GameObject hiddenObjectModePrefab;
	
	private Quest quest;
	
	private LevelData level;
	
	private TextAsset assetMap;
	private TextAsset assetText;

	public float CAMERA_WIDTH = 1024f;
	public float CAMERA_HEIGHT = 600f;
	public float PSD_WIDTH = 1280f;
	public float PSD_HEIGHT = 800f;
	
	/// <summary>
	/// Base count; Start adds the difficulty, capped at 10, so this gives 10 to 20 items unless it
	/// is overridden.
	/// </summary>
	private int ITEMS_TO_FIND = 10;
	
	private Color diffuseColor = new Color(0.6f,0.6f,0.6f,1);

	/// <summary>
	/// Pool of scene hidden objects not yet queued; Start moves entries from its front into
	/// objectsToFind.
	/// </summary>
	private List<HiddenObject> allObjects = new List<HiddenObject>();
	
	/// <summary>
	/// Queue of scene objects still waiting for a panel slot; index 0 is the next one shown.
	/// </summary>
	private List<HiddenObject> objectsToFind = new List<HiddenObject>();
	private List<HiddenObject> objectsInPanel = new List<HiddenObject>();
	
	/// <summary>
	/// Panel slots, 5 in modes 1, 2 and 5 and 6 otherwise. Each entry is the panel copy, not the
	/// scene object, and a null entry is an empty slot.
	/// </summary>
	private HiddenObject[] targetObjects;
	
	
	/// <summary>
	/// Indexed by the numeric name of a hidden object in the map file, so those names must be 0 to
	/// 50; the text file fills in text for the same indices.
	/// </summary>
	private HiddenObjectData[] datas = new HiddenObjectData[51];

	/// <summary>
	/// Base seconds per mode, indexed by level.mode - 1, so the mode must be 1 to 5.
	/// </summary>
	private static int[] TIME_FOR_LEVEL ={120,120,120,120,120};

	private int time_for_level = 0;
	
	private int time=0;

	/// <summary>
	/// Seconds taken for a burst of misses; it grows by 5 after each penalty, up to 25.
	/// </summary>
	private int taxesCount=5;
	
	/// <summary>
	/// Panel items found or bombed so far; reaching ITEMS_TO_FIND ends the level.
	/// </summary>
	int foundCount = 0;
	
	/// <summary>
	/// Misses counted within the current window of at least five seconds that Refresh opens; the
	/// fifth one triggers a time penalty.
	/// </summary>
	int touchesCount = 0;
	
	float touchTime = 0f;

	/// <summary>
	/// Holds quest.subject when a quest is active, otherwise -1, which matches no stored index.
	/// </summary>
	private int questIndex=-1;
	
	/// <summary>
	/// Set by the pause dialog and by level completion. It stops the timer, taps and hints, and
	/// makes IsComplete return true.
	/// </summary>
	private bool isPaused;
	
	private TweenScale tresholdAnime;
	
	/// <summary>
	/// The Escape, Menu and Home keys all act as the back button.
	/// </summary>
	void Update () {
		if (Input.GetKeyDown(KeyCode.Escape) ||  Input.GetKeyDown(KeyCode.Menu) ||  Input.GetKeyDown(KeyCode.Home)) {
			OnClickHome();
		}

	}
	
	/// <summary>
	/// Resolves the back button by state. An open pause dialog is closed. A paused game, the
	/// success dialog or the time-up dialog returns to the menu scene. Otherwise the pause dialog
	/// opens.
	/// </summary>
	private void OnClickHome() {
		
		if(dialogPaused.isVisible){
			dialogPaused.ClickContinue();
			return;
		}
		
		if(isPaused){
			DestroyWithAlpha.Activate("SceneMenu");
			return;
		}
		
		if(dialogSuccess.isVisible){
			DestroyWithAlpha.Activate("SceneMenu");
			return;
		}
		
		if(dialogTimesUp.isVisible){
			DestroyWithAlpha.Activate("SceneMenu");
			return;
		}
		OnCLickHome();
	}
	
	void Start () {
		
		MusicManager.PlayGame();
		progressor.gameObject.SetActive(false);

		quest = ExchangeData.quest;
		level = ExchangeData.level;
		
		// Without level data from the previous scene, falls back to level 1, side 1, mode 1, index
		// 1 and stores that in ExchangeData.
		if(level==null){
			level = new LevelData();
			level.levelNo = 1;
			level.side =1;
			level.mode =1;
			level.index = 1;
			ExchangeData.level = level;
		}
		
		if(debug){
			ExchangeData.level = new LevelData(){
															levelNo = debugLevel ,
															side = debugSide,
															mode = debugMode,
															index = debugIndex
														};
			level = ExchangeData.level;
		}
		
		if(ExchangeData.quest!=null){
			questIndex = ExchangeData.quest.subject;
		}
		
		// Example: difficulty 3 gives 13 items here and 120 + 70 = 190 seconds further down;
		// difficulty 10 or more gives 20 items and 120 seconds.
		int diff = Mathf.Min( Game.current.GetDifficulty(level.levelNo),10);
		
		ITEMS_TO_FIND += diff;
		
		if(items_to_find!=0){
			ITEMS_TO_FIND = items_to_find;
		}
		
		if(Constants.DEBUG_SELECT){
			ITEMS_TO_FIND = Constants.ITEMS_TO_FIND;
			textDebug.gameObject.SetActive(true);
			textDebug.text = "L:"+level.levelNo+" S:"+level.side+" M:"+level.mode+" I:"+level.index;
			textDebug.Commit();
		}
		
		
		// Both files are named by level number, and the map also by index, so level 2, index 3
		// loads MAPS/2_3.
		assetMap = Resources.Load("MAPS/" + level.levelNo +"_"+ level.index) as TextAsset;
		assetText = Resources.Load("TEXTS/" + level.levelNo) as TextAsset;

		
		
		if(level.mode == 1){
			hiddenObjectModePrefab = hiddenObjectMode1Prefab;
		}else if(level.mode == 2){
			hiddenObjectModePrefab = hiddenObjectMode2Prefab;
		}else if(level.mode == 3){
			hiddenObjectModePrefab = hiddenObjectMode3Prefab;
		}else if(level.mode == 4){
			hiddenObjectModePrefab = hiddenObjectMode4Prefab;
		}else if(level.mode == 5){
			hiddenObjectModePrefab = hiddenObjectMode1Prefab;
		}
		
		showNumbers = Constants.DEBUG_SELECT;
		
		
		// The background is centred on the 1024 by 600 area, whose y axis runs downward into
		// negative values.
		GameObject background = (GameObject) Object.Instantiate(staticObjectPrefab);
		background.name = "background";
		background.transform.parent = parent;
		background.transform.localPosition = new Vector3(512,-300,0);
		tk2dSprite bs = background.GetComponent<tk2dSprite>();
		// Mode 5 uses normal maps and the diffuse shader when the GL version allows it. Otherwise
		// it uses plain sprites plus the lights object, whose transform the panel then follows.
		if(level.mode == 5){
			if(Constants.GL_VERSION>1 && shaderDiffuse!=null){
				Utils.LoadWithNormals(bs,"Level_"+level.levelNo+"/background");
				Utils.SetShader(bs,shaderDiffuse,diffuseColor);
			}else{
				Utils.Load(bs,"Level_"+level.levelNo+"/background");
				if(lights!=null){
					lights.SetActive(true);
					panel.SetLights(lights.transform);
				}
			}
		}else{
			Utils.Load(bs,"Level_"+level.levelNo+"/background");
		}

		bs.scale = new Vector3(0.5f,0.5f,1);
		// Side 2 mirrors the whole scene horizontally; the objects below mirror both their scale
		// and their x.
		if(level.side==2){
			background.gameObject.transform.localScale = new Vector3(-1,1,1);
		}
		
		// Each map line is a name, an x, a y and an optional folder, separated by single spaces.
		// Names containing an underscore are static decoration; all others are numbered hidden
		// objects.
		StringReader reader = new StringReader(assetMap.text);
		string line = reader.ReadLine();
		float z=-10;
		while (line != null) {
			string[] fields = line.Split(new char[]{' '});
			if(fields!=null){
				// Map coordinates are halved and clamped at 0, and y is negated to match the
				// downward axis. Example: x 400, y 200 gives px 200 and py -100, or px 824 on side
				// 2.
				float px = Mathf.Max( (float)Convert.ToDouble(fields[1]),0)*0.5f;
				if(level.side==2){
					px = CAMERA_WIDTH - px;
				}
				float py =-Mathf.Max( (float)Convert.ToDouble(fields[2]),0)*0.5f;
				bool hidden = !fields[0].Contains("_");

				GameObject obj = (GameObject) Object.Instantiate(hidden?hiddenObjectPrefab:staticObjectPrefab);
				obj.name = fields[0]+" ("+px+";"+py+") "+(hidden?"h":"s");
				obj.transform.parent = parent;
				
				// Sprites load from Level_N/folder/name, where the folder defaults to the level
				// index.
				string s = string.Empty+ level.index;
				if(fields.Length>3 && fields[3]!=null && fields[3].Length>0){
					s = fields[3];
				}
				tk2dSprite sprite = obj.GetComponent<tk2dSprite>();
				
				
				if(Constants.GL_VERSION>1 && level.mode == 5 && shaderDiffuse!=null){
					Utils.LoadWithNormals(sprite, "Level_"+level.levelNo+"/" +s+"/"+ fields[0]);
					Utils.SetShader(sprite,shaderDiffuse,diffuseColor);
				}else{
					Utils.Load(sprite, "Level_"+level.levelNo+"/" +s+"/"+ fields[0]);
				}
				
				// Scales the 1280 by 800 artwork to the 1024 by 600 camera, a factor of 0.8 by
				// 0.75.
				sprite.scale = new Vector3(CAMERA_WIDTH/PSD_WIDTH,CAMERA_HEIGHT/PSD_HEIGHT,1);
				if(level.side==2){
					obj.transform.localScale = new Vector3(-1,1,1);
				}
				Bounds  b= sprite.GetUntrimmedBounds();
				// (px, py) is the sprite's top-left corner, or top-right when mirrored, and the
				// object is placed at its centre. Example: a 100 by 60 sprite at px 200, py -100
				// is centred at 250, -130.
				float	dx = px + b.size.x / 2 * (level.side==2?-1:1);
				float	dy = py - b.size.y/2;
				obj.transform.localPosition = new Vector3(dx,dy,z);
				
				
				
				if(hidden){
					HiddenObject ho = obj.GetComponent <HiddenObject>();
					
					// The tap area is at least 60 by 60 around the centre, so that same sprite
					// gets Rect(200, -160, 100, 60).
					float w = Mathf.Max(b.size.x,60);
					float h = Mathf.Max(b.size.y,60);
					
					HiddenObjectData data = new HiddenObjectData();
					data.index = Convert.ToInt16(fields[0]);
					data.name = fields[0];
					data.rect = new Rect(dx-w/2,dy-h/2,w,h);			
					data.ho = ho;
					
					obj.name = obj.name + " rect:"+data.rect.ToString();
					
					this.datas[data.index] = data;
					
					ho.data = data;
					ho.sprite = sprite;
					
					this.allObjects.Add(ho);
				}
			}
			// Every line, static ones included, steps the depth by 0.01, so no two sprites share a
			// z.
			z+=0.01f;
			line = reader.ReadLine();
		}

		// Each text line is an index followed by the rest of the line. The rest is looked up with
		// Texts.Get and stored lowercased on the matching data, which must already exist from the
		// map.
		reader =new StringReader(assetText.text);
		line = reader.ReadLine();
		while (line != null) {
			string[] fields = line.Split(new char[]{' '});

			if(fields!=null && fields.Length>0 && line.Length>0){
				int index = Convert.ToInt16(fields[0]);
				string t = line.Substring(fields[0].Length+1);
				string text = Texts.Get(t).ToLower();
				
				this.datas[index].text = text;

			}
			line = reader.ReadLine();
		}

		
		if(quest!=null){
			HiddenObject questObject=null;
			
			foreach(HiddenObject ho in allObjects){
				
				if(ho.data.index == quest.subject){	
					questObject = ho;
				}
				
			}
			if(questObject!=null){
				questObject.isQuestObject = true;

				allObjects.Remove(questObject);
				objectsToFind.Add(questObject);
			}
		}
		
		
		
		
		Shuffle(allObjects);
		
		// Requires allObjects to hold enough hidden objects to reach ITEMS_TO_FIND after the quest
		// object has been taken out.
		while(objectsToFind.Count<ITEMS_TO_FIND){
			
			
			HiddenObject ho = allObjects[0];
			objectsToFind.Add(ho);
			allObjects.Remove(ho);
		}
		
		Shuffle(objectsToFind);
		// Modes 1, 2 and 5 show five icons in a row; modes 3 and 4 show six text labels in a
		// three-by-two grid.
		targetObjects = new HiddenObject[(level.mode == 1 || level.mode == 2 || level.mode == 5)?5:6];
		for(int i=0;i<Mathf.Min(  (level.mode == 1 || level.mode == 2  || level.mode == 5)?5:6,ITEMS_TO_FIND);i++){
			HiddenObject ho = objectsToFind[0];
			
			objectsToFind.Remove(ho);
			HiddenObjectData data = ho.data;
			data.ho = ho;
			
			
			// The panel entry is a new prefab instance. It receives the scene object's data, whose
			// ho still points to the scene object, and taps are tested against that data's rect.
			GameObject obj = (GameObject) Object.Instantiate(hiddenObjectModePrefab);
			obj.transform.parent = bottomPanelParent;
			
			
			
			if(Constants.DEBUG_SELECT)obj.collider.enabled = true;
			ho =obj.GetComponent<HiddenObject>();
			
			if(level.mode == 1 || level.mode == 2 ||  level.mode == 5){
				tk2dSprite sprite = obj.GetComponent<tk2dSprite>();
				
				Utils.Load(sprite, "Level_"+level.levelNo+"/Original/"+data.name);
				
				Bounds  b= sprite.GetUntrimmedBounds();
				
				// Shrinks the icon to fit the 50-unit box but never enlarges it: a 200 by 100 icon
				// gets s = 0.25 and ends up 50 by 25.
				float s = Mathf.Min(Mathf.Min(itemHeight / b.size.x,itemHeight / b.size.y),1);
				sprite.scale = new Vector3(s,s,1);
				
				obj.transform.localPosition = new Vector3(i*itemDX,targetY125,-1.0f);
				
			}else{
				// Mode 4 passes true to SetText. The label is then placed by slot, with even slots
				// on the upper row and odd slots on the lower, two per column.
				ho.SetText(data.text,level.mode == 4);
				
				float dx = 0;
				float dy = 0;
				
				if(i==0){dx = itemX1;dy = targetY34_1;}
				if(i==1){dx = itemX1;dy = targetY34_2;}
				if(i==2){dx = itemX2;dy = targetY34_1;}
				if(i==3){dx = itemX2;dy = targetY34_2;}
				if(i==4){dx = itemX3;dy = targetY34_1;}
				if(i==5){dx = itemX3;dy = targetY34_2;}
				
				
				obj.transform.localPosition = new Vector3(dx,dy,-1.0f);
				
			}
			ho.data = data;
			ho.controller = this;
			if(showNumbers) ho.ShowNumbers(data.name);
			targetObjects[i] = ho;
		}
		
		
		// Each difficulty step removes 10 seconds from a 100-second bonus.
		int plusTime= 100-diff*10;
		
		
		time_for_level = TIME_FOR_LEVEL[level.mode-1] + plusTime;
		time = time_for_level;
		// The first tick runs at once, so from the start the clock shows one second less than
		// time_for_level.
		InvokeRepeating("Refresh",0,1);
	}
	
	public void OnPauseOn(){
		isPaused = true;
	}
	
	public void OnContinue(){
		isPaused = false;
	}
	
	private bool isBombCounter;
	
	/// <summary>
	/// Runs once per second. It counts down, ends the round when time drops below zero, turns the
	/// clock red with a tick from 10 seconds down, and draws m:ss, so 65 shows as 1:05.
	/// </summary>
	public void Refresh(){
		if(isPaused)return;
		
		if(isBombCounter)return;
			
		time--;
		// Time can also fall below zero through miss penalties; it is then clamped, so the clock
		// shows 0:00.
		if(time<0){
			CancelInvoke("Refresh");
			dialogTimesUp.Show();
			time =0;
			SoundManager.PlayTimeout();
		}
		
		if(time<11){
			textTimer.color = new Color(1,0,0,1);
			SoundManager.PlayTick();
		}
		
		
		
		int minute =time/60;
		int second = time - minute*60;
		
		if(minute<0 || second<0){
			minute = 0;
			second = 0;
		}
		
		
		textTimer.text = string.Empty +minute + ":" + (second>9?string.Empty+second:"0"+second);	
		textTimer.Commit();
		
		// Misses are counted in windows of at least five seconds measured from this reset, not
		// from the first miss.
		if(Time.time-touchTime>=5){
			touchesCount = 0;
			touchTime = Time.time;
		}
	}
	
	/// <summary>
	/// Shuffles in place with Fisher-Yates, seeded from the low 16 bits of the current tick count.
	/// </summary>
	public static void Shuffle(List<HiddenObject> list) {
		
		
	    System.Random rng = new System.Random((int)DateTime.Now.Ticks& 0xffff);
	    int n = list.Count;
	    while (n > 1) {
	        n--;
	        int k = rng.Next(n + 1);
	        HiddenObject value = list[k];
	        list[k] = list[n];
	        list[n] = value;
	    }
	}
	
	/// <summary>
	/// Debug hook that hands the panel entry to its scene object's DebugOn.
	/// </summary>
	public void OnClickObject(HiddenObject ho){
		ho.data.ho.DebugOn(this,ho);
	}
	
	/// <summary>
	/// Collects at most one panel item per tap; a tap that hits no item counts as a miss.
	/// </summary>
	public void OnClick(Vector3 position){
		if(isPaused)return;
		if(IsBombEnabled()){
			return;
		}
		
		// Shifts y down by the camera height so the tap matches the negative y of the hit
		// rectangles built in Start.
		position.y -=CAMERA_HEIGHT;
		
		for(int i=0;i<((level.mode == 1 || level.mode == 2 ||  level.mode == 5)?5:6);i++){
		
			if(targetObjects[i] !=null){
				
				
				HiddenObject obj = targetObjects[i];
				HiddenObjectData data = obj.data;
				if(data.rect.Contains(position)){
					SoundManager.PlayCollect();
					
					touchesCount=0;
					
					foundCount++;
					progressor.gameObject.SetActive(true);
					progressor.SetProgress(foundCount,ITEMS_TO_FIND);
					
					// The quest object always spawns a prize. Other objects with index 1 to 9
					// spawn one only the first time they are recorded for this level, stored under
					// index - 1.
					if(data.index == questIndex){
						SoundManager.PlayWins();
						GameObject prize = (GameObject) Object.Instantiate(prizeObjectPrefab);
						
						prize.transform.parent = parent;
						Vector3 v= data.ho.transform.localPosition;
						v.z-=targetY125;
						prize.transform.localPosition = v;
						
						if(data.index>=1 && data.index<=9 && !Game.current.Finded(level.levelNo,data.index-1)){
							Game.current.Find(level.levelNo,data.index-1);
						}
						
						
					}else if(data.index>=1 && data.index<=9 && !Game.current.Finded(level.levelNo,data.index-1)){
						
						SoundManager.PlayWins();
						GameObject prize = (GameObject) Object.Instantiate(prizeObjectPrefab);
						
						prize.transform.parent = parent;
						Vector3 v= data.ho.transform.localPosition;
						v.z-=targetY125;
						prize.transform.localPosition = v;
					
						Game.current.Find(level.levelNo,data.index-1);
					}
					
					// The slot is cleared and the scene object killed. The panel entry then slides
					// 250 units down over 0.75 s and is destroyed after 2 s.
					targetObjects[i] = null;
					data.ho.Kill();
					
					TweenPosition tp = obj.gameObject.AddComponent<TweenPosition>();
					Vector3 p = obj.gameObject.transform.localPosition;
					p.y-=250;
					tp.from = obj.gameObject.transform.localPosition;
					tp.to = p;
					tp.method = UITweener.Method.EaseIn;
					tp.duration = 0.75f;
					tp.Play(true);
					
					Destroy(obj.gameObject,2);
					
					// Refills the same slot with the next queued object. It starts 250 units below
					// its rest spot and rises over 1 s; for icons, -240 + 250 ends at the usual
					// height of 10.
					if(objectsToFind.Count>0){
						
						
						obj = objectsToFind[0];
						objectsToFind.Remove(obj);
						data = obj.data;
						data.ho = obj;
						GameObject _object = (GameObject) Object.Instantiate(hiddenObjectModePrefab);
						_object.transform.parent = bottomPanelParent;
						
						
						if(Constants.DEBUG_SELECT)_object.collider.enabled = true;
						obj =_object.GetComponent<HiddenObject>();

						
						if(level.mode == 1 || level.mode == 2 ||  level.mode == 5){
							tk2dSprite sprite = _object.GetComponent<tk2dSprite>();
							
							Utils.Load(sprite, "Level_"+level.levelNo+"/Original/"+data.name);
							
							Bounds  b= sprite.GetUntrimmedBounds();
							
							float s = Mathf.Min(Mathf.Min(itemHeight / b.size.x,itemHeight / b.size.y),1);
							sprite.scale = new Vector3(s,s,1);
							
							_object.transform.localPosition = new Vector3(i*itemDX,-240,-1.0f);
							
						}else{
							obj.SetText(data.text,level.mode == 4);
							
							float dx = 0;
							float dy = 0;
							
							if(i==0){dx = itemX1;dy = targetY34_1;}
							if(i==1){dx = itemX1;dy = targetY34_2;}
							if(i==2){dx = itemX2;dy = targetY34_1;}
							if(i==3){dx = itemX2;dy = targetY34_2;}
							if(i==4){dx = itemX3;dy = targetY34_1;}
							if(i==5){dx = itemX3;dy = targetY34_2;}
							
							
							_object.transform.localPosition = new Vector3(dx,dy-250,-1.0f);
							
						}
						
						TweenPosition tp1 = _object.AddComponent<TweenPosition>();
						Vector3 p1 = _object.transform.localPosition;
						p1.y+=250;
						tp1.from = _object.transform.localPosition;
						tp1.to = p1;
						tp1.method = UITweener.Method.EaseOut;
						tp1.duration = 1f;
						tp1.Play(true);
						
						
						obj.data = data;
						obj.controller = this;
						if(showNumbers)obj.ShowNumbers(data.name);
						
						targetObjects[i] = obj;
						
						return;
					}else{	
						
						// With the queue empty, the level ends only once every item is found.
						// isPaused then blocks further input, and Complete runs a second later.
						if(foundCount>=ITEMS_TO_FIND){
							isPaused = true;
							Invoke("Complete",1);
						}
						return;
					}
				}
			}
		}
		
		
		// Every fifth miss within a window costs taxesCount seconds and shows a floating "-N".
		// Penalties grow 5, 10, 15, 20, 25 and then stay at 25.
		touchesCount++;
		
		if(touchesCount>=5){
			
			SoundManager.PlayError();
			time -=taxesCount;
			
			touchesCount=0;
			
			// TAXES
			
			GameObject tax = (GameObject) Object.Instantiate(taxesPrefab);
			
			tax.transform.parent = parent;
			position.z = -50;
			// The label appears at the tap position in front, at z -50, and rises to y 200 while
			// shrinking from 1.5 times its size.
			tax.transform.localPosition = position;
			tk2dTextMesh tm = tax.GetComponent<tk2dTextMesh>();
			
			tm.text= "-"+taxesCount;
			
			
			TweenScale ts = tax.AddComponent< TweenScale>();
			ts.from = new Vector3(1.5f,1.5f,1.5f);
			ts.to = new Vector3(1,1,1);
			ts.duration = 1.5f;
			ts.Play(true);
			
			TweenPosition tp = tax.AddComponent<TweenPosition>();
			Vector3 p = tax.transform.localPosition;
			p.y =200;
			tp.from = tax.transform.localPosition;
			tp.to = p;
			tp.method = UITweener.Method.EaseIn;
			tp.duration = 1.5f;
			tp.Play(true);
			
			
			if(taxesCount<25){
				taxesCount+=5;
			}
			
			
		}else{
			SoundManager.PlayTouch();
		}
		
		
	}
	
	
	/// <summary>
	/// Reports success for the level and shows the success dialog with the number of hints used.
	/// </summary>
	private void Complete(){
		SoundManager.PlayWin();
		Game.current.Success(level.levelNo);
		dialogSuccess.Prepare( hintsUsed);
		dialogSuccess.Show();
	}

	private int hintsUsed = 0;

	/// <summary>
	/// Looks for the first unhinted slot, starting at a random offset and wrapping around to the
	/// start. It marks that slot hinted, moves the lights to its scene object when lights exist,
	/// and returns the scene object. Returns null when paused or when no slot qualifies.
	/// </summary>
	public HiddenObject OnClickHint1(){
		
		if(isPaused)return null;
		
		if(level!=null){
			int size = (level.mode == 1 || level.mode == 2 ||  level.mode == 5)?5:6;
			int offset = RND.Range(1,size);
			for(int i=offset;i<size;i++){
				HiddenObject obj = targetObjects[i];
				
				if(obj!=null && !obj.data.isHinted){
					
					if(lights!=null){
						panel.LightsTo(obj.data.ho.transform.localPosition);
					}
					
					obj.data.isHinted = true;
					return obj.data.ho;
				}
			}
			for(int i=0;i<offset;i++){
				HiddenObject obj = targetObjects[i];
				
				if(obj!=null && !obj.data.isHinted){
					
					if(lights!=null){
						panel.LightsTo(obj.data.ho.transform.localPosition);
					}
					
					obj.data.isHinted = true;
					return obj.data.ho;
				}
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Counted by the hint button and passed to the success dialog on completion.
	/// </summary>
	public void UseHint(){
		hintsUsed++;
	}
	
	/// <summary>
	/// While set, Refresh stops the clock and OnClick ignores taps.
	/// </summary>
	public void StartBomb(){
		isBombCounter = true;
	}
	
	public void FinishBomb(){
		isBombCounter =false;
	}
	
	public bool IsBombEnabled(){
		return isBombCounter;
	}
	
	/// <summary>
	/// True once the level ends, but also while the pause dialog is open, since both use isPaused.
	/// </summary>
	public bool IsComplete(){
		return isPaused;
	}
	
	/// <summary>
	/// Clears every filled slot in one call. For each slot it triggers Hint3 with the explosion on
	/// the scene object, records indices 1 to 9 as found, slides the panel entry down over a random
	/// time of about 0.6 to 0.9 s, counts the item and refills the slot from the queue.
	/// </summary>
	public void BombAll(GameObject explosionPrefab){
		for(int i=0;i<((level.mode == 1 || level.mode == 2 ||  level.mode == 5)?5:6);i++){
			
			if(targetObjects[i] !=null){
				HiddenObject ho = targetObjects[i];
				ho.data.ho.Hint3(explosionPrefab);
				
				
				
				HiddenObjectData data = ho.data;
				
				if(data.index>=1 && data.index<=9 && !Game.current.Finded(level.levelNo,data.index-1)){
					Game.current.Find(level.levelNo,data.index-1);
				}
				
				TweenPosition tp = ho.gameObject.AddComponent<TweenPosition>();
				Vector3 p = ho.gameObject.transform.localPosition;
				p.y-=250;
				tp.from = ho.gameObject.transform.localPosition;
				tp.to = p;
				tp.method = UITweener.Method.EaseIn;
				tp.duration = RND.Range(60,90)/100f;
				tp.Play(true);
					
				
				
				foundCount++;
				progressor.gameObject.SetActive(true);
				progressor.SetProgress(foundCount,ITEMS_TO_FIND);
				
				
				targetObjects[i] = null;
				
				
				if(objectsToFind.Count>0){
						
						
					ho = objectsToFind[0];
					objectsToFind.Remove(ho);
					data = ho.data;
					data.ho = ho;
					GameObject _object = (GameObject) Object.Instantiate(hiddenObjectModePrefab);
					_object.transform.parent = bottomPanelParent;
					
					
					if(Constants.DEBUG_SELECT)_object.collider.enabled = true;
					ho =_object.GetComponent<HiddenObject>();

					
					if(level.mode == 1 || level.mode == 2  || level.mode == 5 ){
						tk2dSprite sprite = _object.GetComponent<tk2dSprite>();
						
						Utils.Load(sprite, "Level_"+level.levelNo+"/Original/"+data.name);
						
						Bounds  b= sprite.GetUntrimmedBounds();
						
						float s = Mathf.Min(Mathf.Min(itemHeight / b.size.x,itemHeight / b.size.y),1);
						sprite.scale = new Vector3(s,s,1);
						
						_object.transform.localPosition = new Vector3(i*itemDX,-240,-1.0f);
						
					}else{
						ho.SetText(data.text,level.mode == 4);
						
						float dx = 0;
						float dy = 0;
						
						if(i==0){dx = itemX1;dy = targetY34_1;}
						if(i==1){dx = itemX1;dy = targetY34_2;}
						if(i==2){dx = itemX2;dy = targetY34_1;}
						if(i==3){dx = itemX2;dy = targetY34_2;}
						if(i==4){dx = itemX3;dy = targetY34_1;}
						if(i==5){dx = itemX3;dy = targetY34_2;}
						
						
						_object.transform.localPosition = new Vector3(dx,dy-250,-1.0f);
						
					}

					TweenPosition tp1 = _object.AddComponent<TweenPosition>();
					Vector3 p1 = _object.transform.localPosition;
					p1.y+=250;
					tp1.from = _object.transform.localPosition;
					tp1.to = p1;
					tp1.method = UITweener.Method.EaseOut;
					tp1.duration = 1f;
					tp1.Play(true);
					
					
					ho.data = data;
					ho.controller = this;
					if(showNumbers)ho.ShowNumbers(data.name);
					
					targetObjects[i] = ho;
					
				}
				
				
				
				
			}
		}
		
		// On reaching the target, ends the level a second later and slides away any slots still
		// filled.
		if(foundCount>=ITEMS_TO_FIND){
			isPaused = true;
			Invoke("Complete",1);
			
			for(int i=0;i<((level.mode == 1 || level.mode == 2 || level.mode == 5)?5:6);i++){
				
				if(targetObjects[i] !=null){
					HiddenObject ho = targetObjects[i];
					
					TweenPosition tp = ho.gameObject.AddComponent<TweenPosition>();
					Vector3 p = ho.gameObject.transform.localPosition;
					p.y-=250;
					tp.from = ho.gameObject.transform.localPosition;
					tp.to = p;
					tp.method = UITweener.Method.EaseIn;
					tp.duration = RND.Range(60,90)/100f;
					tp.Play(true);
						
					targetObjects[i] = null;
				}
			}
		}
	}
	
	/// <summary>
	/// Opens the pause dialog unless the game is already paused or finished.
	/// </summary>
	public void OnCLickHome () {
		if(!isPaused){
			SoundManager.PlayPauseOn();
			dialogPaused.Show();
		}
	}
}
