/*
 * Runs text scenarios as a per-frame state machine. Load turns script lines into an array of
 * Command records, and GetCommandDelegates binds each one to up to four handlers: execute, listen,
 * complete and skip. Load(string) first expands object scripts and MULT animation lines. Update
 * steps through the commands, moving between execute, listen and complete states until a command
 * must wait, then resumes on a later frame. Handlers redirect flow by changing the state, which is
 * how if/else/endif, return and scene loading work. SkipCommand feeds clicks into the current
 * command, and Unload ends the run and performs any queued scene or menu change.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class Scenario : MonoBehaviour, ScenarioInterface
{	
	/// <summary>
	/// One slot per source line is allocated in Load(string[]); only the first numCommands slots
	/// hold parsed commands, and the rest stay default.
	/// </summary>
	Command[] commands;
	int numCommands = 0;
	/// <summary>
	/// Set at the start of each Update and cleared on every normal exit. If it is still set when
	/// the next Update begins, an exception escaped the previous frame, and the current command is
	/// abandoned by moving to the next one.
	/// </summary>
	bool exceptionFlag = false;

	/// <summary>
	/// One parsed script line. subject and the parameter fields hold either a literal integer or
	/// the non-negative hash of a word, as produced by ReadScenario; absent parameters are 0.
	/// </summary>
	[Serializable]
	struct Command
	{
		public int subject;
		public int	firstParameter;
		public int	secondParameter;
		public int	thirdParameter;
		public int	fourthParameter;
		public int  parameter5;
		public int  parameter6;
		public int  parameter7;
		public int  parameter8;
		/// <summary>
		/// Index of the source line in the array given to Load(string[]), counting blank and
		/// comment lines.
		/// </summary>
		public int	lineNumber;

		/// <summary>
		/// Time from Main.instance.TimeSinceAppStart() when ExecuteCommand ran; ListenCommand
		/// measures listenTime from here.
		/// </summary>
		public float	executeTime;
		/// <summary>
		/// Seconds to stay in the listen state when no listen delegate is bound; handlers set it,
		/// and 0 ends listening on the first check.
		/// </summary>
		public float	listenTime;

		/// <summary>
		/// Handlers chosen by GetCommandDelegates from the command word. Any of them may be null,
		/// and ExecuteCommand, ListenCommand, CompleteCommand and SkipCommand each treat null as a
		/// default.
		/// </summary>
		public ExecuteCommandDelegate	executeCommand;
		public ListenCommandDelegate	listenCommand;
		public CompleteCommandDelegate	completeCommand;
		public SkipCommandDelegate		skipCommandDelegate;

		public string	info;
	} 

	/// <summary>
	/// Index of the running command; Unload sets it to -1 so the first moveToNextCommand step lands
	/// on 0.
	/// </summary>
	int commandNumber = 0;

	/// <summary>
	/// Queued action for Unload. 0 means none; the hashes of "unloadMainMenu" or "unload" pick a
	/// return to the main menu; any other value is the string id of a location to load.
	/// </summary>
	int		sceneNameIdToLoad = 0;
	/// <summary>
	/// When true, Unload saves state slot 0 after unloading the current location and before loading
	/// the new one.
	/// </summary>
	bool	saveOnLoadScene = false;

	/// <summary>
	/// Set by the abortOnClick command; while listening, a single click may then end the whole
	/// scenario instead of skipping one command.
	/// </summary>
	bool	abortOnClick = false;

	/// <summary>
	/// Seconds added to each speech duration in WaitSpeak and WaitSpeakLipsing.
	/// </summary>
	const float speakCompleteTime = 0.1f;
		   
	// Main timer, controls execution
	enum States {
					moveToNextCommand,	// stop command and delete it, transit to next command
					/// <summary>
					/// Skip forward to the endif matching the else just reached.
					/// </summary>
					moveToEndCommand,
					/// <summary>
					/// Skip forward past a failed condition to its matching else or endif.
					/// </summary>
					moveToEndOrElseCommand,
					endScenario,		// move to last command and stop it

					executeCommand,		// start command
					listenToCommand,	// wait command finishing
					completeCommand		// stop command, but do not finish it 
	};

	/// <summary>
	/// Changed only through SwitchState. Handlers change it during execute or complete to redirect
	/// flow, and Update checks for that before applying its own transition.
	/// </summary>
	States state;

	/// <summary>
	/// Click kind from the last SkipCommand call; SkipWaitSkipMove reads it and clears it.
	/// </summary>
	bool dbClick = false;
	/// <summary>
	/// Milliseconds used by Wait when its parameter is zero or negative.
	/// </summary>
	const int defaultWaitTime = 200;
	// Функции обработки сценария
	public void Initialize()
	{
		commands			= null;
		numCommands			= 0;
		commandNumber		= 0;
		exceptionFlag		= false;
		abortOnClick		= false;
	}
	// switch to the end of scenario
	public void SkipCommand(bool dblClick)
	{
		dbClick = dblClick;
		
		if(dblClick == false && abortOnClick && state == States.listenToCommand)
		{
			// With no skip delegate the abort goes ahead.
			bool skip = true;
			if (commandNumber >= 0 && commandNumber < numCommands)
			{
				if (commands[commandNumber].skipCommandDelegate != null)
				{
					skip = commands[commandNumber].skipCommandDelegate(ref commands[commandNumber]);
				}
			}
			if (skip)
			{
				if(dblClick)
				{
					abortOnClick	= false;					
					commandNumber	= numCommands-1;
					SwitchState(States.executeCommand);
				}
				else
				{		 			
					// Unload runs the end callback and any queued scene change before the
					// controllers are stopped.
					Unload();
					Main.scene.StopAllConstrollers();
				}
			}					
		}
		else if (state == States.listenToCommand && commandNumber >= 0 && commandNumber < numCommands)
		{
			 if (commands[commandNumber].skipCommandDelegate != null)
			{			
				if(commands[commandNumber].skipCommandDelegate(ref commands[commandNumber]))
					SwitchState(States.completeCommand);
			}
		}
	}

	// Command execution
	bool ExecuteCommand(ref Command command)
	{
		bool needNextCommand = false;
		command.executeTime = Main.instance.TimeSinceAppStart();
    	try
    	{
    		// Run command
    		if(command.executeCommand != null)
			{
    			needNextCommand = (command.executeCommand(ref command));
			}
    	}
    	finally
    	{

    	}
		return needNextCommand;
	}
	// Command wait for completion
	bool ListenCommand(ref Command command)
	{
		if(command.listenCommand != null)
		{
			return (command.listenCommand(ref command));
		}

		if (command.listenTime>0 && (Main.instance.TimeSinceAppStart() < command.executeTime + command.listenTime))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Returns true when the command is finished. False makes Update stop for this frame and call
	/// it again next frame, which is how handlers poll for a fader or speech to end. No delegate
	/// counts as finished.
	/// </summary>
	bool CompleteCommand(ref Command command)
	{
		bool thisCommandOver = true;

    	try
    	{
    		if(command.completeCommand != null)
    			thisCommandOver = (command.completeCommand(ref command));
    	}
    	finally
    	{

    	}
		return thisCommandOver;
	}

	/// <summary>
	/// The single place where state changes; handlers call it to override the transition Update
	/// would otherwise make.
	/// </summary>
	void SwitchState(States newState)
	{
		state = newState;
	}
	/// <summary>
	/// Scans forward from the command after the current one, counting nested if-family commands in
	/// ifLevel. It stops on the matching endif, or on a matching else when toElseCommand is set,
	/// then sets moveToNextCommand so execution resumes after the stop. Example: if(0) x(1) else(2)
	/// y(3) endif(4). A failed if stops at 2, so y runs next; reaching else normally stops at 4, so
	/// the run continues at 5. With no matching endif it stops at numCommands and the scenario
	/// ends.
	/// </summary>
	void MoveToEndOrElseCommand(bool toElseCommand)
	{	
		// Skip this command
		commandNumber++;
		// Find end of 'if' statement
		int ifLevel = 0;
		while (commandNumber < numCommands)
		{
			// Test for nested 'ifs'
			if ( Utils.GetHashPositive("if") == commands[commandNumber].subject
				|| Utils.GetHashPositive("ifn") == commands[commandNumber].subject
				|| Utils.GetHashPositive("ifdef") == commands[commandNumber].subject
				|| Utils.GetHashPositive("ifndef") == commands[commandNumber].subject
				|| Utils.GetHashPositive("iflocation") == commands[commandNumber].subject
				|| Utils.GetHashPositive("ifnlocation") == commands[commandNumber].subject
				|| Utils.GetHashPositive("ifcontroller") == commands[commandNumber].subject
				|| Utils.GetHashPositive("ifncontroller") == commands[commandNumber].subject
				|| Utils.GetHashPositive("ifinhand") == commands[commandNumber].subject
				|| Utils.GetHashPositive("ifninhand") == commands[commandNumber].subject
				|| Utils.GetHashPositive("ifvalue") == commands[commandNumber].subject
				|| Utils.GetHashPositive("ifnvalue") == commands[commandNumber].subject
				|| Utils.GetHashPositive("ifskin") == commands[commandNumber].subject
				|| Utils.GetHashPositive("ifnskin") == commands[commandNumber].subject
			)
			{
				// A nested if opens a block: its own else is passed over, and its endif only
				// closes it.
				ifLevel++; 
			}
			// Skip to another branch of 'if' statement
			if (toElseCommand && ifLevel<=0 && Utils.GetHashPositive("else") == commands[commandNumber].subject)
			{
				break;
			}
			// Skip to end of 'if' statement
			if (Utils.GetHashPositive("endif") == commands[commandNumber].subject)
			{
				// Get out of nested 'if'
				if (ifLevel<=0)
				{
					break;
				}
				else
				{
					// This endif closes a nested block, not the one being searched for.
					ifLevel--;
				}
			}
			commandNumber++;
		}
		SwitchState(States.moveToNextCommand);
	}
	// Scenario interrupted
	void Update ()
	{
		// Drives the scenario each frame while not paused. The loop keeps applying transitions
		// within one frame, so several instant commands run back to back. It leaves only when a
		// command must wait (listen returns true or complete returns false), when the end is
		// passed and Unload runs, or when no commands are loaded.
		if(Main.instance.Paused())
		{
			return;
		}
		if (exceptionFlag)
		{
			Debug.Log("SCENARIO: EXCEPTION, moving to next command");
			SwitchState(States.moveToNextCommand);
		}
		// Stays true if anything below throws; see exceptionFlag.
		exceptionFlag = true;

		for(; numCommands > 0; )
		{	
			switch(state)
			{
				case States.endScenario:
					// Set to numCommands so the following increment passes the end and triggers
					// Unload.
					commandNumber = numCommands;
					SwitchState(States.moveToNextCommand);
					break;	
				case States.moveToEndCommand:
					MoveToEndOrElseCommand(false);
					break;
				case States.moveToEndOrElseCommand:
					MoveToEndOrElseCommand(true);
					break;
				case States.moveToNextCommand:
					// After Unload commandNumber is -1, so the first step after Load starts at 0.
					commandNumber = commandNumber + 1;
					SwitchState(States.executeCommand);
					if (commandNumber >= numCommands)
					{
						// Past the last command: Unload resets state and runs any queued scene
						// change.
						Unload();
						return;
					}
					break;
				case States.executeCommand:
					if (ExecuteCommand(ref commands[commandNumber]))
					{
						// Advance only when the handler left the state alone, because conditions,
						// else, return and scene commands switch it themselves. A handler that
						// returns true with listenTime 0 and no listen delegate still finishes
						// this frame, since ListenCommand returns false at once.
						if (state == States.executeCommand)
							SwitchState(States.listenToCommand);
					}
					else
					{
						if (state == States.executeCommand)
							SwitchState(States.completeCommand);
					}
					break;
				case States.listenToCommand:
					if (ListenCommand(ref commands[commandNumber]))
					{
						exceptionFlag = false;
						// Keep waiting; this command is listened to again next frame.
						return;
					}
					SwitchState(States.completeCommand);
					break;
				case States.completeCommand:
					if (!CompleteCommand(ref commands[commandNumber]))
					{
						exceptionFlag = false;
						// Not finished yet. CompleteCommand is retried next frame unless the
						// handler switched the state, as CompleteLoadScene does.
						return;
					}
					SwitchState(States.moveToNextCommand);
					break;
			}
		}
		exceptionFlag = false;
	}
	/// <summary>
	/// Ends the run. It resets the cursor so the next Load starts at command 0. If a script was
	/// loaded, it also clears the script, calls Main.scene.OnEndScenario and performs the action
	/// queued in sceneNameIdToLoad. Load(string[]) calls this first, so loading a new script also
	/// finishes the old one, and then clears the queued fields itself.
	/// </summary>
	public void Unload()
	{
		SwitchState(States.moveToNextCommand);
		commandNumber	= -1;
		exceptionFlag	= false;
		abortOnClick	= false;

		if (commands != null)
		{
			commands = null;
			numCommands = 0;
			Debug.Log("SCENARIO: unloaded <----------------------------------");
			Main.scene.OnEndScenario();	

			// Post-actions
			if (sceneNameIdToLoad != 0)
			{
				if (sceneNameIdToLoad == Utils.GetHashPositive("unloadMainMenu"))
				{
					Main.instance.UnloadGame();
					Main.ui.ShowMainMenu();
				}
				else if (sceneNameIdToLoad == Utils.GetHashPositive("unload"))
				{
					Main.instance.InvalidateGame();
					Main.ui.ShowMainMenu();
				}
				else
				{
					// Any other queued id is a string id, and its text is the location name passed
					// to LoadLocation.
					string newSceneName = Main.strings.GetString(sceneNameIdToLoad);

					// The old location is unloaded before slot 0 is saved, and the queue is
					// cleared before LoadLocation runs.
					Main.instance.UnloadLocation();
					if (saveOnLoadScene)
					{
						Main.instance.StatesSave(0);
					}

					sceneNameIdToLoad = 0;
					saveOnLoadScene = false;

					Main.instance.LoadLocation(newSceneName);
				}
			}
		}
	}
	/// <summary>
	/// Pops the next space-separated token from text into subString and returns its value: the
	/// integer if it parses, else the hash of the word. text shrinks with each call and becomes
	/// null after the last token. From then on the call returns 0 and leaves subString unchanged,
	/// which is why absent parameters read as 0. Example: "move actor 5" yields the hash of "move",
	/// the hash of "actor", then 5, then 0.
	/// </summary>
	int ReadScenario(ref string text, ref string subString)
	{
		if (text == null)
			return 0;
		int index = text.IndexOf(' ');
		if (index<0)
		{
			subString = text;
			text = null;
		}
		else
		{
			subString = text.Remove(index);
			text = text.Substring(index+1);
			// An empty trim-character array trims whitespace, so runs of spaces between tokens
			// collapse.
			text = text.TrimStart(new char[] {});
		}
		subString = subString.Trim();

		int result;
		if (Int32.TryParse(subString, out result))
			return result;
		else
		{
			result = Utils.GetHashPositive(subString);
			// Negative hashes are flipped so hashed words are never negative.
			if (result<0)
				result *= (-1);
			return result;
		}
	}
	/// <summary>
	/// Parses the asset text directly. The playScenarioObject and MULT expansion and the '@', '[',
	/// ']' replacement that Load(string) applies are not done here.
	/// </summary>
	public bool Load(TextAsset textAsset)
	{
		string[] lines = textAsset.text.Split("\n"[0]);
		return Load(lines);
	}

	/// <summary>
	/// Preprocessing order matters. playScenarioObject lines are expanded into their object's
	/// script first, '@', '[' and ']' then become token separators, and only then are MULT lines expanded.
	/// That way, MULT lines that come from an expanded object are also expanded.
	/// </summary>
	public bool Load(string text)
	{
		text = replacePlayScenarioObject(text);
		text = text.Replace( '@', ' ').Replace('[', ' ').Replace(']', ' ');
		text = replaceMULTText(text);

		string[] lines = text.Split("\n"[0]);
		return Load(lines);
	}

	/// <summary>
	/// First preprocessing pass. Each line is trimmed and cut at "//", and a playScenarioObject
	/// line is replaced by the script text that Main.scene.ExecuteScenarioStr returns for its
	/// action and object. Lines are joined with "\n\r"; after the later split on '\n', the '\r'
	/// starts the next line and the next pass's Trim removes it.
	/// </summary>
	private string replacePlayScenarioObject(string inText)
	{
		string outText = string.Empty;

		string[] lines = inText.Split("\n"[0]);
		for (int k = 0; k < lines.Length; k++)
		{
			string	text = lines[k];
			text = text.TrimEnd("\r"[0]);
			text = text.Trim(); 
			if(text.IndexOf("//")>=0)
				text = text.Remove(text.IndexOf("//"));

			string[] commandWords = text.Split(" "[0]);
			// Such a line needs an action word and an object name after the keyword; with fewer
			// words the array index throws.
			if(string.Compare(commandWords[0], "playScenarioObject") == 0)
			{
				outText += GetScenarioObj(commandWords[1], commandWords[2]);
			}
			else
			{
				outText += text;
			}
			outText += "\n\r";
		}
		return outText;
	}

	/// <summary>
	/// Third preprocessing pass. waitMULT lines become the wait and speak sequence from
	/// replaceMULT, and setMULT lines become one setAnimationMULT line from replaceMULTSet. Other
	/// lines pass through trimmed and with "//" comments cut. Generated lines end in "\r\n" before
	/// the join adds "\n\r", so blank lines appear, and Load(string[]) skips them.
	/// </summary>
	private string replaceMULTText(string inText)
	{
		string outText = string.Empty;

		string[] lines = inText.Split("\n"[0]);
		foreach (var line in lines)
		{
			string individualText = line;
			individualText = individualText.TrimEnd("\r"[0]);
			individualText = individualText.Trim(); 
			if(individualText.IndexOf("//")>=0)
				individualText = individualText.Remove(individualText.IndexOf("//"));

			string[] commandWords = individualText.Split(" "[0]);
			if(string.Compare(commandWords[0], "waitMULT") == 0)
			{
				outText += replaceMULT(commandWords[1]);
			}
			else if (string.Compare(commandWords[0], "setMULT") == 0)
			{
				outText += replaceMULTSet(commandWords[1]);
			}     
			else   
			{
				outText += individualText;
			}
			outText += "\n\r";
		}
		return outText;
	}

	/// <summary>
	/// Maps the action word to an Action by hash, defaulting to toClick for unknown words, and
	/// returns the scenario text for that action on the named scene object. The object must exist,
	/// since a null result from FindSceneObject makes sceneObject.name throw.
	/// </summary>
	private string GetScenarioObj(string actionName, string objectName)
	{	
		int firstParam = Utils.GetHashPositive(actionName);
		int secondParam = Utils.GetHashPositive(objectName);

		SceneObject sceneObject = Main.scene.FindSceneObject(secondParam);
		Action elementAction = Action.toClick;

		if(firstParam == Utils.GetHashPositive("toClick"))
		{
			elementAction = Action.toClick;
		}

		if(firstParam == Utils.GetHashPositive("toWatch"))
		{
			elementAction = Action.toWatch;
		}

		if(firstParam == Utils.GetHashPositive("toWatchP"))
		{
			elementAction = Action.toWatchP;
		}

		if(firstParam == Utils.GetHashPositive("toWatchV"))
		{
			elementAction = Action.toWatchV;
		}

		if(firstParam == Utils.GetHashPositive("toWatchA"))
		{
			elementAction = Action.toWatchA;
		}

		if(firstParam == Utils.GetHashPositive("toSpeak"))
		{
			elementAction = Action.toSpeak;
		}

		if(firstParam == Utils.GetHashPositive("toSpeakP"))
		{
			elementAction = Action.toSpeakP;
		}

		if(firstParam == Utils.GetHashPositive("toSpeakV"))
		{
			elementAction = Action.toSpeakV;
		}

		if(firstParam == Utils.GetHashPositive("toSpeakA"))
		{
			elementAction = Action.toSpeakA;
		}

		if(firstParam == Utils.GetHashPositive("toTake"))
		{
			elementAction = Action.toTake;
		}

		if(firstParam == Utils.GetHashPositive("toTakeP"))
		{
			elementAction = Action.toTakeP;
		}

		if(firstParam == Utils.GetHashPositive("toTakeV"))
		{
			elementAction = Action.toTakeV;
		}

		if(firstParam == Utils.GetHashPositive("toTakeA"))
		{
			elementAction = Action.toTakeA;
		}
												  
		if(firstParam == Utils.GetHashPositive("toUse"))
		{
			elementAction = Action.toUse;
		}

		if(firstParam == Utils.GetHashPositive("toUseP"))
		{
			elementAction = Action.toUseP;
		}

		if(firstParam == Utils.GetHashPositive("toUseV"))
		{
			elementAction = Action.toUseV;
		}

		if(firstParam == Utils.GetHashPositive("toUseA"))
		{
			elementAction = Action.toUseA;
		}

		return Main.scene.ExecuteScenarioStr(elementAction, sceneObject.name, null);
	}	
	/// <summary>
	/// Builds one setAnimationMULT line covering frames 1 to framesCount, with last argument 1 for
	/// a looping object and 0 otherwise. Example: a looping object of 120 frames gives
	/// "setAnimationMULT name 1 120 1". An unknown name, or an object that is not AnimatedMULT,
	/// logs an error and yields no text.
	/// </summary>
	private string replaceMULTSet(string param)
	{
		AnimatedMULT animatedGameObject = Main.scene.FindSceneObject(Utils.GetHashPositive(param)) as AnimatedMULT;
		if (animatedGameObject == null)
		{
			Debug.LogErrorFormat("MULT {0} object not found", param);
			return string.Empty;
		}

		string text = string.Empty;		

		if(animatedGameObject.looping)
		{
			text += "setAnimationMULT "
			+ param + " " 
			+ (1) + " "
			+ (animatedGameObject.timeLine.framesCount) + " " + 1 + "\r\n";
		}
		else
		{
			text += "setAnimationMULT "
			+ param + " " 
			+ (1) + " "
			+ (animatedGameObject.timeLine.framesCount) + " " + 0 + "\r\n";
		}

		
		return text;
	}
	/// <summary>
	/// Expands a waitMULT object into commands that play its timeline piece by piece, ending with
	/// stopAnimationMULT. If no setting has endFrame or endSpeach, the whole timeline becomes a
	/// single waitAnimationMULT. Otherwise each setting adds a wait for the gap before its
	/// startFrame. A speech setting then adds an animation range (unless lipsing) and a waitSpeak
	/// or waitSpeakLipsing line, and the last setting adds a wait for the rest of the timeline.
	/// </summary>
	private string replaceMULT(string param)
	{
		AnimatedMULT animatedGameObject = Main.scene.FindSceneObject(Utils.GetHashPositive(param)) as AnimatedMULT;
		if (animatedGameObject == null)
		{
			Debug.LogErrorFormat("MULT {0} object not found", param);
			return string.Empty;
		}
		
		string text = string.Empty;
		
		bool endFrameExist = false;
		for (int i = 0; i < animatedGameObject.settings.Length; i++)
		{
			if(animatedGameObject.settings[i].endFrame != 0 || animatedGameObject.settings[i].endSpeach !=0)
			{
				endFrameExist = true;
			}
		}

		if(endFrameExist)
		{
			// curLastFrame is the first frame after the last speech range; lastFrame is the end of
			// the last gap wait.
			int curLastFrame = 0;
			int lastFrame = 0;
			// Example: 100 frames and one non-lipsing speech setting with startFrame 20, endFrame
			// 40, endSpeach 0. This gives wait 1..19, set 20..40 with loop argument 1, waitSpeak,
			// then curLastFrame 41 and a final wait 41..100.
			for (int i = 0; i < animatedGameObject.settings.Length; i++) 
			{
				// Start frames 0 and 1, and a start equal to the end of the last gap wait, get no
				// gap wait.
				if(lastFrame != animatedGameObject.settings[i].startFrame 
					&& animatedGameObject.settings[i].startFrame != 0 
					&& animatedGameObject.settings[i].startFrame != 1)
				{
					if(animatedGameObject.settings[i].startFrame - 1 == 0)
					{					
						text += "waitAnimationMULT "
						+ param + " " 
						+ (curLastFrame + 1) + " "
						+ (animatedGameObject.settings[i].startFrame - 1) + " " + 0 + "\r\n";
						lastFrame = animatedGameObject.settings[i].startFrame - 1 ;
					}
					else if (animatedGameObject.settings[i].startFrame - 1 >= curLastFrame + 1)
					{
						// A gap wait is emitted only when at least one frame lies between the
						// previous speech range and this start.
						text += "waitAnimationMULT "
						+ param + " " 
						+ (curLastFrame + 1) + " "
						+ (animatedGameObject.settings[i].startFrame - 1) + " " + 0 + "\r\n";
						lastFrame = animatedGameObject.settings[i].startFrame - 1 ;
					}
				}
				
				if(animatedGameObject.settings[i].speach != string.Empty) 
				{
					if(!animatedGameObject.settings[i].lipsing)
					{
						// With endSpeach the range ends there and does not loop; otherwise it runs
						// to endFrame with loop argument 1.
						if(animatedGameObject.settings[i].endSpeach != 0)
						{
							text += "setAnimationMULT "
							+ param + " " 
							+ (animatedGameObject.settings[i].startFrame) + " "
							+ (animatedGameObject.settings[i].endSpeach) + " "
							+ 0 + "\r\n";
						}
						else
						{
								text += "setAnimationMULT "
								+ param + " " 
								+ (animatedGameObject.settings[i].startFrame) + " "
								+ (animatedGameObject.settings[i].endFrame) + " "
								+ 1 + "\r\n";
						}
					}  

					if(animatedGameObject.settings[i].lipsing)
					{
						// The owning object and the setting index follow the speech id and reach
						// WaitSpeakLipsing as its third and fourth parameters.
						text += "waitSpeakLipsing "
						+ animatedGameObject.settings[i].name + " " 
						+ Utils.GetHashPositive(animatedGameObject.settings[i].speach) + " "
						+ param + " "	
						+ i
						+ "\r\n";
					}
					else
					{
						text += "waitSpeak "
						+ animatedGameObject.settings[i].name + " " 
						+ Utils.GetHashPositive(animatedGameObject.settings[i].speach) 
						+ "\r\n";
					}
					
					if(animatedGameObject.settings[i].endSpeach != 0)
					{
						curLastFrame = animatedGameObject.settings[i].endSpeach + 1;
					}
					else
					{
						curLastFrame = animatedGameObject.settings[i].endFrame + 1;
					}
				}

				if(i == animatedGameObject.settings.Length - 1)
				{
					// A final wait is added unless curLastFrame has reached framesCount - 1.
					if(curLastFrame < animatedGameObject.timeLine.framesCount - 1)
					{
						text += "waitAnimationMULT "
						+ param + " " 
						+ (curLastFrame) + " "
						+ (animatedGameObject.timeLine.framesCount) + " " + 0 + "\r\n";
					}
				}
			}
		}
		else
		{
			text += "waitAnimationMULT "
			+ param + " " 
			+ (1) + " "
			+ (animatedGameObject.timeLine.framesCount) + " " + 0 + "\r\n";
		}

		// Every expansion ends by stopping the object's MULT animation.
		text += "stopAnimationMULT "
		+ param + "\r\n";


		
		return text;
	}

	/// <summary>
	/// Turns a string id into display text, falling back to the number itself when no string
	/// exists. Text over 18 characters is cut to its first 16 plus "..". Example: a 20-character
	/// string becomes 18 characters.
	/// </summary>
	string TranslateParameter(int id)
	{
		var result = Main.strings.GetString(id);
		if (result == null || String.Empty == result)
		{
			result = String.Format("{0}", id);
		}
		if (result.Length > 18)
		{
			result = result.Remove(16) + "..";
		}
		return result;
	}

	public bool Load(string[] lines)
	{
		// Finishes any running scenario, including its end callback and queued scene change, and
		// leaves commandNumber at -1 with state moveToNextCommand, so execution starts at the next
		// Update.
		Unload();

		sceneNameIdToLoad	= 0;
		saveOnLoadScene		= false;

		int linesCount	= lines.Length;

		if (linesCount>0)
		{
			// Sized for the worst case of one command per line.
			commands	= new Command[linesCount];
			int lineNumber			= 0;
			int nestedCommentCount	= 0;

			for (; lineNumber<linesCount; lineNumber++)
			{
				string	text = lines[lineNumber];
				if(text.IndexOf("//")>=0)
					text = text.Remove(text.IndexOf("//"));
				text = text.TrimEnd("\r"[0]);
				text = text.Trim(); 
				if (String.Empty == text)
					continue;

				// Checked before the skip test, so a closing marker ends the block it belongs to.
				if ("*/" == text)
				{
					nestedCommentCount--;
					continue;
				}
				else if (nestedCommentCount>0)
				{
					continue;
				}
				else if ("/*" == text)
				{
					nestedCommentCount++;
					continue;
				}

				string dummy = String.Empty;
				// dummy receives the command word itself, which GetCommandDelegates matches as
				// text rather than by hash.
				commands[numCommands].subject			= ReadScenario(ref text, ref dummy);
				GetCommandDelegates(dummy, ref commands[numCommands].executeCommand, ref commands[numCommands].listenCommand, ref commands[numCommands].completeCommand, 
					ref commands[numCommands].skipCommandDelegate);
				commands[numCommands].firstParameter 	= ReadScenario(ref text, ref dummy);
				commands[numCommands].secondParameter 	= ReadScenario(ref text, ref dummy);
				commands[numCommands].thirdParameter 	= ReadScenario(ref text, ref dummy);
				commands[numCommands].fourthParameter 	= ReadScenario(ref text, ref dummy);
				commands[numCommands].parameter5 		= ReadScenario(ref text, ref dummy);
				commands[numCommands].parameter6 		= ReadScenario(ref text, ref dummy);
				commands[numCommands].parameter7 		= ReadScenario(ref text, ref dummy);
				commands[numCommands].parameter8		= ReadScenario(ref text, ref dummy);
				commands[numCommands].lineNumber		= lineNumber;
				numCommands++;
			}
		}

		if (numCommands != 0)
		{
			Debug.Log("SCENARIO: loaded ------------------------------------->");
			return true;
		}
		return false;
	}

	/// <summary>
	/// Handler signatures. Each gets the command by reference so it can set listenTime in the array
	/// slot. Execute true means wait, listen true means keep waiting, complete true means done, and
	/// skip true means switch to completeCommand.
	/// </summary>
	private delegate bool CompleteCommandDelegate (ref Command command);
	private delegate bool ExecuteCommandDelegate (ref Command command);
	private delegate bool ListenCommandDelegate (ref Command command);
	private delegate bool SkipCommandDelegate (ref Command command);

	/// <summary>
	/// Binds the handlers for one command word after clearing all four. A command with only an
	/// execute handler runs and finishes in the same Update unless the handler sets listenTime or
	/// changes the state. An unknown word is logged and leaves every handler null, so the command
	/// does nothing.
	/// </summary>
	private void GetCommandDelegates(string name, ref ExecuteCommandDelegate executeDelegate, ref ListenCommandDelegate listenDelegate, ref CompleteCommandDelegate completeDelegate,
		ref SkipCommandDelegate skipCommandDelegate)
		{
		executeDelegate			= null;
		listenDelegate			= null;
		completeDelegate		= null;
		skipCommandDelegate		= null;
		switch (name)
		{
			// System
			// DEBUG //
			case "echo":
				{
					executeDelegate = new ExecuteCommandDelegate (this.Echo);
				}
				break;
			case "blockCase":
				{
					executeDelegate = new ExecuteCommandDelegate (this.BlockCase);
				}
				break;

			case "closeCase":
				{
					executeDelegate = new ExecuteCommandDelegate (this.CloseCase);
				}
				break;

			case "closeHint":
				{
					executeDelegate = new ExecuteCommandDelegate (this.CloseHint);
				}
				break;

			// Floating
			// CAMERA SCROLL //
			case "floating":
				{
					executeDelegate = new ExecuteCommandDelegate (this.FloatingToggle);
				}
				break;
			case "floatingTo":
				{
					executeDelegate = new ExecuteCommandDelegate (this.FloatingTo);
				}
				break;

			// Toggle dialog item condition //
			case "toggleDialogItem":
				{
					executeDelegate = new ExecuteCommandDelegate (this.ToggleDialogItem);
				}
				break;

			// Run dialog //
			case "runDialog":
				{
					executeDelegate = new ExecuteCommandDelegate (this.RunDialog);
				}
				break;


			// LOCATION LOADING
			case "loadScene":
				{
					executeDelegate = new ExecuteCommandDelegate (this.LoadScene);
					completeDelegate = new CompleteCommandDelegate (this.CompleteLoadScene);
					skipCommandDelegate = new SkipCommandDelegate (this.SkipLoadScene);
				}
				break;

			// add for SaveTodayMission
			// LOCATION LOADING
			case "saveAndLoadScene":
				{
					executeDelegate = new ExecuteCommandDelegate (this.SaveAndLoadScene);
					completeDelegate = new CompleteCommandDelegate (this.CompleteSaveAndLoadScene);
					skipCommandDelegate = new SkipCommandDelegate (this.SkipLoadScene);
				}
				break;

			// New map fragment
			case "openMap":
				{
					executeDelegate = new ExecuteCommandDelegate (this.OpenMap);
				}
				break;

			// MAP PART //
			case "currentMap":
				{
					executeDelegate = new ExecuteCommandDelegate (this.CurrentMap);
				}
				break;

			// Credits
			case "waitCredits":
			{
				executeDelegate	= new ExecuteCommandDelegate(this.WaitCredits);
				skipCommandDelegate = new SkipCommandDelegate (this.SkipCredits);
				listenDelegate	= new ListenCommandDelegate(this.ListenCredits);
			}
			break;

			// Unload
			// UNLOAD LOCATION
			case "unloadScene":
				{
					executeDelegate = new ExecuteCommandDelegate (this.UnloadScene);
				}
				break;

			// Main menu
			// UNLOAD TO MAIN MENU
			case "mainMenu":
				{
					executeDelegate = new ExecuteCommandDelegate (this.MainMenu);
				}
				break;



			// Objects/Structs

			// Basic action //
			// NEW ACTION SETTINGS TO THE CONTROLER //
			case "baseAction":
				{
					executeDelegate = new ExecuteCommandDelegate (this.BaseAction);
				}
				break;
			// Toggle
			// SHOW-HIDDEN DEPENDS OF CONDITION OF VARIABLE(1 OR 0) //
			case "toggle":
				{
					executeDelegate = new ExecuteCommandDelegate (this.Toggle);
				}
				break;

			// Switch
			// SHOW-HIDDEN DEPENDS OF CONDITION OF VARIABLE(1 OR 0) //
			case "switch":
				{
					executeDelegate = new ExecuteCommandDelegate (this.Switch);
				}
				break;

			// Turn
			case "turn":
				{
					executeDelegate = new ExecuteCommandDelegate (this.Turn);
				}
				break;

			// Change skin in actor
			case "changeSkin":
				{
					executeDelegate = new ExecuteCommandDelegate (this.ChangeSkin);
				}
				break;
				
			// Ragenerate collider in interactive
			case "regenerateCollider":
				{
					executeDelegate = new ExecuteCommandDelegate (this.RegenerateCollider);
				}
				break;

			// Take //
			case "addToInventory":
				{
					executeDelegate = new ExecuteCommandDelegate (this.AddToInventory);
				}
				break;
			case "removeFromInventory":
				{
					executeDelegate = new ExecuteCommandDelegate (this.RemoveFromInventory);
				}
				break;

			// Wardrobe
			case "selectInventory":
				{
					executeDelegate = new ExecuteCommandDelegate (this.SelectInventory);
				}
				break;
			case "putBackToInventory":
				{
					executeDelegate = new ExecuteCommandDelegate (this.PutBackToInventory);
				}
				break;
			// Music load
			// LOAD MUSIC SOUND FILE FOR PLAYING LOOPED MUSIC //
			case "loadMusic":
				{
					executeDelegate = new ExecuteCommandDelegate (this.LoadMusic);
				}
				break;

			// Quake
			case "setQuake":
				{
					executeDelegate = new ExecuteCommandDelegate(this.SetQuake);
					break;
				}

			// Animations
			case "animation":
			case "setAnimation":
				{
					executeDelegate = new ExecuteCommandDelegate(this.Animation);
					break;
				}

			// Sounds
			case "audio":
				{
					executeDelegate = new ExecuteCommandDelegate (this.Audio);
				}
				break;
			case "waitAudio":
				{
					executeDelegate = new ExecuteCommandDelegate (this.WaitAudio);
				}
				break;

			// Movement
			// MOVE ACTOR IN 1 OR 2 DIRECTIONS //
			case "move":
				{
					executeDelegate = new ExecuteCommandDelegate (this.Move);
				}
				break;
			// MOVE TO SCREEN X Y //
			case "moveXY":
				{
					executeDelegate = new ExecuteCommandDelegate (this.MoveXY);
				}
				break;
			// Set actor position
			case "pos":
				{
					executeDelegate = new ExecuteCommandDelegate(this.Pos);
				}
				break;

			case "speakBegin":
				{
					executeDelegate = new ExecuteCommandDelegate(this.SpeakBegin);
				}
				break;

			case "speakEnd":
				{
					executeDelegate = new ExecuteCommandDelegate(this.SpeakEnd);
				}
				break;

			case "sortTo":
				{
					executeDelegate = new ExecuteCommandDelegate(this.SortTo);
				}
				break;

			// JUMP TO OBJECT //
			case "jump":
				{
					executeDelegate = new ExecuteCommandDelegate (this.Jump);
				}
				break;

			// JUMP TO LOCATION SCREEN X Y//
			case "jumpXY":
				{
					executeDelegate = new ExecuteCommandDelegate (this.JumpXY);
				}
				break;

			// SELECT CURRENT PLAYER //
			case "setPlayer":
				{
					executeDelegate = new ExecuteCommandDelegate(this.SetPlayer);
				}
				break;

			// SWITCH CAMERA ZOOM WIDTH (WIDE OR NOT) //
			case "setZoneCam":
				{
					executeDelegate = new ExecuteCommandDelegate(this.SetZoneCam);
				}
				break;
			// Setup
			// SETING UP BACKGROUND MUSIC VOLLUME //
			case "setMusicVolume":
				{
					executeDelegate = new ExecuteCommandDelegate (this.SetMusicVolume);
				}
				break;

			// Wait time
			// WAITING NEXT COMMAND FOR FENITE TIME //
			case "wait":
				{
					executeDelegate = new ExecuteCommandDelegate (this.Wait);
				}
				break;

			// Wait movements
			// WAITING MOVEMENT COMPLETION //
			case "waitMove":
				{
					executeDelegate = new ExecuteCommandDelegate (this.WaitMove);
					completeDelegate = new CompleteCommandDelegate (this.CompleteWaitMove);
				}
				break;
			// WAITING MOVEMENT TO SCREEN COORDINATES COMPLETION //
			case "waitMoveXY":
				{
					executeDelegate = new ExecuteCommandDelegate (this.WaitMoveXY);
					completeDelegate = new CompleteCommandDelegate (this.CompleteWaitMoveXY);
				}
				break;

			// WAITING SKIPPED MOVEMENT //
			case "waitSkipMove":
				{
					executeDelegate = new ExecuteCommandDelegate (this.WaitSkipMove);
					completeDelegate = new CompleteCommandDelegate (this.CompleteWaitSkipMove);
					skipCommandDelegate = new SkipCommandDelegate (this.SkipWaitSkipMove);
				}
				break;
			// WAITING WIDEOS //
			case "waitVideo":
				{
					executeDelegate = new ExecuteCommandDelegate (this.WaitVideo);
					listenDelegate = new ListenCommandDelegate (this.ListenVideo);
					completeDelegate = new CompleteCommandDelegate (this.CompleteWaitVideo);
					skipCommandDelegate = new SkipCommandDelegate (this.SkipVideo);
				}
				break;

			// Texts Wait Speak / Animation
			// WAITING ACTOR SPEAKING OR SPEAKING SKIP IF MOUSE CLICK PRESSED //
			case "waitSpeak":
				{
					executeDelegate = new ExecuteCommandDelegate(this.WaitSpeak);
					completeDelegate = new CompleteCommandDelegate(this.CompleteWaitSpeak);
					skipCommandDelegate = new SkipCommandDelegate(this.SkipWaitSpeak);
				}
				break;
			// WAITING ACTOR SPEAKING WITH LIPSING OR ACTOR SPEAKING SKIP IF MOUSE CLICK PRESSED //
			case "waitSpeakLipsing":
				{
					executeDelegate = new ExecuteCommandDelegate(this.WaitSpeakLipsing);
					completeDelegate = new CompleteCommandDelegate(this.CompleteWaitSpeakLipsing);
					skipCommandDelegate = new SkipCommandDelegate(this.SkipWaitSpeakLipsing);
				}
				break;
			// WAITING ACTOR ANIMATION OR SKIP MOUSE CLICK PRESSED //
			case "waitAnimation":
				{
					executeDelegate = new ExecuteCommandDelegate(this.WaitAnimation);
					skipCommandDelegate = new SkipCommandDelegate(this.SkipWaitAnimation);
					completeDelegate = new CompleteCommandDelegate(this.CompleteWaitAnimation);
				}
				break;

			// WAIT AANIMATION FREAMS NEW //
			case "waitAnim":
				{
					executeDelegate = new ExecuteCommandDelegate (this.WaitAnim);
					completeDelegate = new CompleteCommandDelegate (this.CompleteWaitAnim);
				}
				break;

			// WAITING MULT ANIMATION OR SKIP MOUSE CLICK PRESSED //
			case "waitAnimationMULT":
				{
					executeDelegate = new ExecuteCommandDelegate(this.WaitAnimationMULT);
					skipCommandDelegate = new SkipCommandDelegate(this.SkipWaitAnimationMULT);
					completeDelegate = new CompleteCommandDelegate(this.CompleteWaitAnimationMULT);
				}
				break;
			case "stopAnimationMULT":
				{
					executeDelegate = new ExecuteCommandDelegate(this.StopAnimationMULT);
				}
				break;
			case "setAnimationMULT":
				{
					executeDelegate = new ExecuteCommandDelegate(this.AnimationMULT);
				}
				break;

			// ORDER SORTING ACTOR //
			case "changeZ":
				{
					executeDelegate = new ExecuteCommandDelegate(this.ChangeZ);
				}
				break;

			case "unlockingAchievement":
				{
					executeDelegate = new ExecuteCommandDelegate(this.UnlockingAchievement);
				}
				break;

			case "saveScene":
				{
					executeDelegate = new ExecuteCommandDelegate (this.SaveScene);
				}
				break;

			case "lockSave" :
				{
					executeDelegate = new ExecuteCommandDelegate (this.lockSave);
				}
				break;

			case "unlockSave" :
				{
					executeDelegate = new ExecuteCommandDelegate (this.unlockSave);
				}
				break;

			case "playScenarioObject" :
				{
					executeDelegate = new ExecuteCommandDelegate (this.PlayScenarioObject);
				}
				break;
            // Wait Fade out/in completion
            case "waitFader":
			{
				executeDelegate = new ExecuteCommandDelegate(this.WaitFader);
				completeDelegate = new CompleteCommandDelegate(this.CompleteWaitFader);
			}
			break;

            // Conditions
            case "iflocation":
			{
				executeDelegate = new ExecuteCommandDelegate(this.IfLocation);
			}
			break;
			case "ifnlocation":
			{
				executeDelegate = new ExecuteCommandDelegate(this.IfNLocation);
			}
			break;
			case "ifcontroller":
			{
				executeDelegate = new ExecuteCommandDelegate(this.IfController);
			}
			break;
			case "ifncontroller":
			{
				executeDelegate = new ExecuteCommandDelegate(this.IfNController);
			}
			break;
			case "if":
			{
				executeDelegate = new ExecuteCommandDelegate(this.IfStatement);
			}
			break;
			case "ifn":
			{
				executeDelegate = new ExecuteCommandDelegate(this.IfNStatement);
			}
			break;
			case "ifinhand":
			{
				executeDelegate = new ExecuteCommandDelegate(this.IfINHandStatement);
			}
			break;
			case "ifninhand":
			{
				executeDelegate = new ExecuteCommandDelegate(this.IfNINHandStatement);
			}
			break;
			case "ifdef":
			{
				executeDelegate = new ExecuteCommandDelegate(this.IfDefStatement);
			}
			break;
			case "ifndef":
			{
				executeDelegate = new ExecuteCommandDelegate(this.IfNDefStatement);
			}
			break;
			case "ifvalue":
			{
				executeDelegate = new ExecuteCommandDelegate(this.IfValueStatement);
			}
			break;
			case "ifnvalue":
			{
				executeDelegate = new ExecuteCommandDelegate(this.IfNValueStatement);
			}
			break;
			case "ifskin":
			{
				executeDelegate = new ExecuteCommandDelegate(this.IfSkin);
			}
			break;
			case "ifnskin":
			{
				executeDelegate = new ExecuteCommandDelegate(this.IfNSkin);
			}
			break;
            // Values
            case "define":
			{
				executeDelegate = new ExecuteCommandDelegate(this.DefineStatement);
			}
			break;
			case "undef":
			{
				executeDelegate = new ExecuteCommandDelegate(this.UndefStatement);
			}
			break;
			case "value":
			{
				executeDelegate = new ExecuteCommandDelegate(this.ValueStatement);
			}
			break;
            // System
			case "else":
			{
				executeDelegate = new ExecuteCommandDelegate(this.ElseStatement);
			}
			break;
			case "return":
			{
				executeDelegate = new ExecuteCommandDelegate(this.ReturnStatement);
			}
			break;
			case "trace":
			{
				executeDelegate = new ExecuteCommandDelegate(this.TraceStatement);
			}
			break;
			// endif has no handlers. It is a marker found by MoveToEndOrElseCommand, and reaching
			// it normally just moves on.
			case "endif":
			{
			}
			break;
			case "abortOnClick":
			{
				executeDelegate = new ExecuteCommandDelegate(this.AbortOnClick);
			}
			break;

			case "changeCursor":
			{
				executeDelegate = new ExecuteCommandDelegate(this.ChangeCursor);
			}
			break;

			// Also a command with no handlers.
			case "/**/":
			{

			}
			break;

			default:
			{
				Debug.LogErrorFormat("WARNING: Bad command: {0}", name);
			}
			break;
		}
	}

	// Debug command
	void LogCommand(Command command)
	{
	}

	/// <summary>
	/// Passes three ids and a flag (nonzero fourth parameter) to the dialog system and finishes at
	/// once.
	/// </summary>
	bool ToggleDialogItem(ref Command command)
	{
		LogCommand (command);
		Main.scene.Dialogs().ToggleDialogItem(command.firstParameter, command.secondParameter, command.thirdParameter, 0 != command.fourthParameter);
		return false;	// switch to next command
	}

	bool RunDialog(ref Command command)
	{
		LogCommand (command);
		Main.scene.RunDialog(command.firstParameter);
		return false;	// switch to next command
	}

	/// <summary>
	/// The first parameter is a string id whose text must be a MapPart member name. Otherwise
	/// Enum.Parse throws, and exceptionFlag then drops the command on the next Update.
	/// </summary>
	bool CurrentMap(ref Command command)
	{
		LogCommand (command);
		String mapPart = Main.strings.GetString (command.firstParameter);
		Main.scene.SetCurrentMap((MapPart)Enum.Parse(typeof(MapPart), mapPart));
		return false; // switch to next command
	}

	/// <summary>
	/// Requires the map control to be a Map2. After setting the flicker, it shows the map over a
	/// stored screenshot.
	/// </summary>
	bool OpenMap(ref Command command)
	{
		LogCommand (command);
		Map2 map = Main.ui.Map () as Map2;
		map.setFliker (command.firstParameter);
		Main.instance.StoreScreenshotAndShowControl (map); // Overlay
		return false;	// switch to next command
	}

	/// <summary>
	/// First half of a scene change: shows the loading fader and waits its fade-in time;
	/// CompleteLoadScene does the rest.
	/// </summary>
	bool LoadScene(ref Command command)
	{
		LogCommand (command);

		Main.ui.SetFader (Utils.GetHashPositive("loading"));
		command.listenTime = Main.ui.GetFaderFadeInTime ();
		return true;	// wait for fader to appear
	}

	// add for SaveTodayMission
	bool SaveAndLoadScene(ref Command command)
	{
		LogCommand (command);

		// The screenshot goes to slot 0, the same slot number Unload saves to.
		Main.instance.StoreScreenshot (0);

		Main.ui.SetFader (Utils.GetHashPositive("loading"));
		command.listenTime = Main.ui.GetFaderFadeInTime ();

		return true;	// wait for fader to appear
	}

	/// <summary>
	/// Polls until the fader is ready, then queues the scene (first parameter, a string id) with
	/// saving on and switches to endScenario. Returning false ends this frame; the next Update sees
	/// endScenario, so Unload performs the load.
	/// </summary>
	bool CompleteLoadScene(ref Command command)
	{
		if (!Main.ui.CheckFader ())
			return false;	// fader is not ready yet
		Main.ui.RemoveFader ();

		// Prepare for loading
		sceneNameIdToLoad	= command.firstParameter;
		saveOnLoadScene		= true;

		SwitchState(States.endScenario);

		return false;	// switch to next command
	}

	// add for SaveTodayMission
	bool CompleteSaveAndLoadScene(ref Command command)
	{
		if (!Main.ui.CheckFader ())
			return false;	// fader is not ready yet
		Main.ui.RemoveFader ();

		// Prepare for loading
		sceneNameIdToLoad	= command.firstParameter;
		saveOnLoadScene		= true;

		SwitchState(States.endScenario);

		return false;	// switch to next command
	}

	/// <summary>
	/// Returning false refuses the click in both SkipCommand paths, so a scene change can be
	/// neither skipped nor aborted.
	/// </summary>
	bool SkipLoadScene(ref Command command)
	{
		// Do not skip this command, because it not presented in queue
		return false;
	}

	/// <summary>
	/// listenTime is set, but ListenCredits is bound and decides alone, so the command waits as
	/// long as CheckCredits is true.
	/// </summary>
	bool WaitCredits(ref Command command)
	{
		LogCommand(command);
		Main.ui.SetCredits();

		command.listenTime  = 1.0f;

		return true;
	}

	/// <summary>
	/// Returns false, so SkipCommand does not jump to completeCommand; the command ends only when
	/// ListenCredits reports false.
	/// </summary>
	bool SkipCredits(ref Command command)
	{
		Main.ui.SkipCredits();
		return false;
	}

	bool ListenCredits(ref Command command)
	{
		if (Main.ui.CheckCredits())
		{
			return true;
		}
		return false;
	}


	/// <summary>
	/// As with credits, ListenVideo decides how long to wait; the length ShowVideo returns only
	/// fills listenTime.
	/// </summary>
	bool WaitVideo(ref Command command)
	{	
		LogCommand(command);
		var filename = Main.strings.GetString(command.firstParameter);

		command.listenTime = Main.ui.ShowVideo(filename);
		return true;
	}

	bool SkipVideo(ref Command command)
	{
		Main.ui.SkipVideo();
		return false;
	}

	bool ListenVideo(ref Command command)
	{
		if (Main.ui.CheckVideo())
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Runs once ListenVideo reports false; SkipVideo returns false, so a click reaches here only
	/// through ListenVideo.
	/// </summary>
	bool CompleteWaitVideo(ref Command command)
	{
		Main.ui.StopVideo();
		Main.instance.MusicSetVolume(1.0f);
		return true;
	}

	// Unload Scene
	bool UnloadScene(ref Command command)
	{
		LogCommand (command);

		sceneNameIdToLoad	= Utils.GetHashPositive ("unload");
		saveOnLoadScene		= false;

		SwitchState(States.endScenario);
		return true;
	}

	// Main menu
	bool MainMenu(ref Command command)
	{
		LogCommand (command);

		sceneNameIdToLoad	= Utils.GetHashPositive("unloadMainMenu");
		saveOnLoadScene		= false;

		SwitchState(States.endScenario);
		return true;
	}

	// Actor walk and turn
	// Basic action
	bool BaseAction(ref Command command)
	{
		LogCommand(command);
		Main.scene.BaseAction (command.firstParameter, command.secondParameter);
		return false;
	}
	// Close hint
	bool CloseHint(ref Command command)
	{
		Main.instance.HintsClose(command.firstParameter);
		return false;
	}
	// Close case
	bool CloseCase(ref Command command)
	{
		Main.ui.Case().Show (false, true);
		return false;
	}
	// Set block case command //
	bool BlockCase(ref Command command)
	{
		Main.ui.Case().block = (0 != command.firstParameter);
		return false;
	}
	// Debug command echo
	bool Echo(ref Command command)
	{
		Debug.LogError(command.firstParameter);
		return false;
	}
	// Floating to object
	bool FloatingTo(ref Command command)
	{
		// The target object must exist; its locator position becomes the camera's floating target.
		MainCamera mainCamera = UnityEngine.Object.FindObjectOfType<MainCamera>();
		mainCamera.SetFloatingTo(Main.scene.FindSceneObject(command.firstParameter).getLocatorPos());

		return false;
	}
	// On/Off floating
	bool FloatingToggle(ref Command command)
	{
		MainCamera mainCamera = UnityEngine.Object.FindObjectOfType<MainCamera>();
		mainCamera.SetFloatingToggle(0 != command.firstParameter);

		return false;
	}
	// Toggle actor visibility
	bool Toggle(ref Command command)
	{
		LogCommand (command);
		string locationName = Main.strings.GetString(command.thirdParameter);
		Main.instance.StatesToggleObject(locationName, command.firstParameter, 0 == command.secondParameter ? false : true);
		return false;	// switch to next command
	}
	// Switch between petka and vasly
	bool Switch(ref Command command)
	{
		LogCommand (command);
		string locationName = Main.strings.GetString(command.thirdParameter);


		if(command.firstParameter == Utils.GetHashPositive("petka") && Main.scene.FindController("petka"))
		{	
			Main.instance.StatesToggleObject(locationName, command.firstParameter, false);
		}
		else if(command.firstParameter == Utils.GetHashPositive("petka") && !Main.scene.FindController("petka"))
		{	
			Main.instance.StatesToggleObject(locationName, command.firstParameter, true);
			Main.instance.StatesToggleObject(locationName, Utils.GetHashPositive("Petka"), false);
		}

		if(command.firstParameter == Utils.GetHashPositive("vasly") && Main.scene.FindController("vasly"))
		{
			Main.instance.StatesToggleObject(locationName, command.firstParameter, false);
		}
		else if(command.firstParameter == Utils.GetHashPositive("vasly") && !Main.scene.FindController("vasly"))
		{	
			Main.instance.StatesToggleObject(locationName, command.firstParameter, true);
			Main.instance.StatesToggleObject(locationName, Utils.GetHashPositive("Vich"), false);
		}
		return false;	// switch to next command
	}
	// Turn actor
	bool Turn(ref Command command)
	{
		LogCommand (command);
		Main.scene.Turn(command.firstParameter, command.secondParameter);
		return false;	// switch to next command
	}
	// Change skin
	bool ChangeSkin(ref Command command)
	{
		LogCommand (command); // Debug log
		string skinName = Main.strings.GetString(command.secondParameter);
		Main.scene.LoadSkin(command.firstParameter, skinName);
		return false;	// switch to next command
	}
	// Regenerate collider
	bool RegenerateCollider(ref Command command)
	{
		LogCommand (command); // Debug log
		Main.scene.RegenerateCollider(command.firstParameter);
		return false;	// switch to next command
	}
	// Take to inventory
	bool AddToInventory(ref Command command)
	{
		LogCommand(command);
		Main.instance.InventoryAdd(command.firstParameter, Main.scene.GetInventoryID());

		return false; // switch to next command
	}
	// Remove from inventory
	bool RemoveFromInventory(ref Command command)
	{
		LogCommand(command);
		Main.instance.InventoryRemove(command.firstParameter);

		return false; // switch to next command
	}
	// Select actor to inventory
	bool SelectInventory(ref Command command)
	{
		LogCommand (command);
		// Place in active inventory item
		Main.ui.SelectItem(command.firstParameter);
		return false;	// switch to next command
	}
	// Return actor from inventory
	bool PutBackToInventory(ref Command command)
	{
		LogCommand (command);
		// Place in slot item from active inventory
		Main.ui.PutBackToInventory();
		return false;	// switch to next command
	}
	// Shaking camera when thw bombing
	bool SetQuake(ref Command command)
	{
		Main.scene.SetQuake(command.firstParameter);
		return true;	// switch to next command
	}
	// Change music
	bool LoadMusic(ref Command command)
	{
		Main.instance.MusicSet(command.firstParameter);
		return true;	// switch to next command
	}

	// Simple animation
	bool Animation(ref Command command)
	{
		LogCommand (command); // Debug log
		command.listenTime	= 0.0f;

		if(Utils.GetHashPositive("in") == command.thirdParameter)	// foreign animation
		{
			// Find scene
			var locationName = FindLocationName(command.fourthParameter);

			// Lipsing not suort here, skip lipsinglayer asignment
			if (locationName!=null)
			{
				Main.instance.StatesSetAnimation(locationName, command.firstParameter, command.secondParameter, 0);
			}
			else
			{
				Debug.LogError("ScenarioCommands:Animation:location name is not found");
			}
		}
		else
		{					
			Main.instance.StatesSetAnimation(null, command.firstParameter, command.secondParameter, command.thirdParameter);
		}			
			
		return true;	// switch to next command
	}
		
	// Play sound
	bool Audio(ref Command command)
	{
		LogCommand (command); // Debug log
		Main.audio.Set(command.firstParameter);
		return true;	// switch to next command
	}
	// Complete playing sound
	bool WaitAudio(ref Command command)
	{
		LogCommand (command); // Debug log
		command.listenTime = Main.audio.Set(command.firstParameter);
		return true;	// wait to end
	}
	// Waiting Command
	bool Wait(ref Command command)
	{
		LogCommand(command);
		command.listenTime = command.firstParameter;
		if ( command.listenTime <= 0)
		{
			command.listenTime = defaultWaitTime; // 200 mc
		}
		command.listenTime *= 0.001f; // convert to s
		return true;	// wait to end
	}
	// Move command owner to primary or secondary
	bool Move(ref Command command)
	{
		int ownerId = command.firstParameter;
		if(command.firstParameter == Utils.GetHashPositive("primary"))
		{
			ownerId = Utils.GetHashPositive(Main.scene.GetActiveController());
		}
		if(command.firstParameter == Utils.GetHashPositive("secondary"))
		{
			ownerId = Utils.GetHashPositive(Main.scene.GetActiveController() == "petka" ? "vasly" : "petka");
		}

		LogCommand(command);
		Main.scene.SetMove(ownerId, command.secondParameter);
		return true;	// wait to end
	}
	// Moving owner and others to primary or secondary actor dependening of its position
	bool WaitMove(ref Command command)
	{
		int ownerId   = command.firstParameter;
		int otherId = command.thirdParameter;
		if(command.firstParameter == Utils.GetHashPositive("primary"))
		{
			ownerId = Utils.GetHashPositive(Main.scene.GetActiveController());
		}
		if(command.firstParameter == Utils.GetHashPositive("secondary"))
		{
			ownerId = Utils.GetHashPositive(Main.scene.GetActiveController() == "petka" ? "vasly" : "petka");
		}
		if(command.thirdParameter == Utils.GetHashPositive("primary"))
		{
			otherId = Utils.GetHashPositive(Main.scene.GetActiveController());
		}
		if(command.thirdParameter == Utils.GetHashPositive("secondary"))
		{
			otherId = Utils.GetHashPositive(Main.scene.GetActiveController() == "petka" ? "vasly" : "petka");
		}

		LogCommand(command);
		command.listenTime = Main.scene.SetMove(ownerId, command.secondParameter);

		if (command.thirdParameter!=0 && command.thirdParameter!=command.firstParameter)
		{
			float otherTimeToMove = Main.scene.SetMove(otherId, command.fourthParameter);
			command.listenTime = Mathf.Max(command.listenTime, otherTimeToMove);
		}

		return true;	// wait to end
	}
	// Complete movement
	bool CompleteWaitMove(ref Command command)
	{
		int ownerId   = command.firstParameter;
		int otherId = command.thirdParameter;

		if(command.firstParameter == Utils.GetHashPositive("primary"))
		{
			ownerId = Utils.GetHashPositive(Main.scene.GetActiveController());
		}

		if(command.firstParameter == Utils.GetHashPositive("secondary"))
		{
			ownerId = Utils.GetHashPositive(Main.scene.GetActiveController() == "petka" ? "vasly" : "petka");
		}

		if(command.thirdParameter == Utils.GetHashPositive("primary"))
		{
			otherId = Utils.GetHashPositive(Main.scene.GetActiveController());
		}

		if(command.thirdParameter == Utils.GetHashPositive("secondary"))
		{
			otherId = Utils.GetHashPositive(Main.scene.GetActiveController() == "petka" ? "vasly" : "petka");
		}

		Main.scene.Stop(ownerId, true);
		if (otherId!=0 && otherId!=ownerId)
		{
			Main.scene.Stop(otherId, true);
		}
		return true;
	}
	// Begin movement
	bool WaitSkipMove(ref Command command)
	{
		int ownerId   = command.firstParameter;
		int otherId = command.thirdParameter;
		if(command.firstParameter == Utils.GetHashPositive("primary"))
		{
			ownerId = Utils.GetHashPositive(Main.scene.GetActiveController());
		}
		if(command.firstParameter == Utils.GetHashPositive("secondary"))
		{
			ownerId = Utils.GetHashPositive(Main.scene.GetActiveController() == "petka" ? "vasly" : "petka");
		}
		if(command.thirdParameter == Utils.GetHashPositive("primary"))
		{
			otherId = Utils.GetHashPositive(Main.scene.GetActiveController());
		}
		if(command.thirdParameter == Utils.GetHashPositive("secondary"))
		{
			otherId = Utils.GetHashPositive(Main.scene.GetActiveController() == "petka" ? "vasly" : "petka");
		}

		LogCommand(command);
		command.listenTime = Main.scene.SetMove(ownerId, command.secondParameter);

		if (command.thirdParameter!=0 && command.thirdParameter!=command.firstParameter)
		{
			float otherTimeToMove = Main.scene.SetMove(otherId, command.fourthParameter);
			command.listenTime = Mathf.Max(command.listenTime, otherTimeToMove);
		}

		return true;	// wait to end
	}
	// Complete movement
	bool CompleteWaitSkipMove(ref Command command)
	{
		int ownerId   = command.firstParameter;
		int otherId = command.thirdParameter;

		if(command.firstParameter == Utils.GetHashPositive("primary"))
		{
			ownerId = Utils.GetHashPositive(Main.scene.GetActiveController());
		}

		if(command.firstParameter == Utils.GetHashPositive("secondary"))
		{
			ownerId = Utils.GetHashPositive(Main.scene.GetActiveController() == "petka" ? "vasly" : "petka");
		}

		if(command.thirdParameter == Utils.GetHashPositive("primary"))
		{
			otherId = Utils.GetHashPositive(Main.scene.GetActiveController());
		}

		if(command.thirdParameter == Utils.GetHashPositive("secondary"))
		{
			otherId = Utils.GetHashPositive(Main.scene.GetActiveController() == "petka" ? "vasly" : "petka");
		}

		Main.scene.Stop(ownerId, true);
		if (otherId!=0 && otherId!=ownerId)
		{
			Main.scene.Stop(otherId, true);
		}
		return true;
	}
	// Skip movement if second mouse click
	bool SkipWaitSkipMove(ref Command command)
	{
		// if double click
		if (dbClick)
		{
			int ownerId   = command.firstParameter;
			int otherId = command.thirdParameter;

			if (command.firstParameter == Utils.GetHashPositive("primary"))
				ownerId = Utils.GetHashPositive(Main.scene.GetActiveController());

			if (command.firstParameter == Utils.GetHashPositive("secondary"))
				ownerId = Utils.GetHashPositive(Main.scene.GetActiveController() == "petka" ? "vasly" : "petka");

			if (command.thirdParameter == Utils.GetHashPositive("primary"))
				otherId = Utils.GetHashPositive(Main.scene.GetActiveController());

			if (command.thirdParameter == Utils.GetHashPositive("secondary"))
				otherId = Utils.GetHashPositive(Main.scene.GetActiveController() == "petka" ? "vasly" : "petka");
		}
		dbClick = false;

		return true;
	}
	// Moving back and others to primary or secondary actor dependening of its position
	bool WaitMoveXY(ref Command command)
	{

		int screenWidth = 800;
		int screenHeight = 600;
		int pixelsPerUnit = 100;

		int ownerId   = command.firstParameter;
		int otherId = command.fourthParameter;
		if(command.firstParameter == Utils.GetHashPositive("primary"))
		{
			ownerId = Utils.GetHashPositive(Main.scene.GetActiveController());
		}
		if(command.firstParameter == Utils.GetHashPositive("secondary"))
		{
			ownerId = Utils.GetHashPositive(Main.scene.GetActiveController() == "petka" ? "vasly" : "petka");
		}
		if(command.fourthParameter == Utils.GetHashPositive("primary"))
		{
			otherId = Utils.GetHashPositive(Main.scene.GetActiveController());
		}
		if(command.fourthParameter == Utils.GetHashPositive("secondary"))
		{
			otherId = Utils.GetHashPositive(Main.scene.GetActiveController() == "petka" ? "vasly" : "petka");
		}

		LogCommand(command);

		float toPosX = (command.secondParameter - ((float)screenWidth / 2)) / pixelsPerUnit;
		float toPosY = (command.thirdParameter - ((float)screenHeight / 2)) / pixelsPerUnit;

		command.listenTime = Main.scene.SetMove(ownerId, toPosX, -toPosY);

		if (command.fourthParameter!=0 && command.fourthParameter!=command.firstParameter)
		{
			float toPosXO = (command.parameter5 - ((float)screenWidth / 2)) / pixelsPerUnit;
			float toPosYO = (command.parameter6- ((float)screenHeight / 2)) / pixelsPerUnit;
			float otherTimeToMove = Main.scene.SetMove(otherId, toPosXO, -toPosYO);
			command.listenTime = Mathf.Max(command.listenTime, otherTimeToMove);
		}

		return true;	// wait to end
	}
	// Complete movement
	bool CompleteWaitMoveXY(ref Command command)
	{
		int ownerId   = command.firstParameter;
		int otherId = command.fourthParameter;

		if(command.firstParameter == Utils.GetHashPositive("primary"))
		{
			ownerId = Utils.GetHashPositive(Main.scene.GetActiveController());
		}
		if(command.firstParameter == Utils.GetHashPositive("secondary"))
		{
			ownerId = Utils.GetHashPositive(Main.scene.GetActiveController() == "petka" ? "vasly" : "petka");
		}
		if(command.fourthParameter == Utils.GetHashPositive("primary"))
		{
			otherId = Utils.GetHashPositive(Main.scene.GetActiveController());
		}
		if(command.fourthParameter == Utils.GetHashPositive("secondary"))
		{
			otherId = Utils.GetHashPositive(Main.scene.GetActiveController() == "petka" ? "vasly" : "petka");
		}


		Main.scene.Stop(ownerId, true);
		if (otherId!=0 && otherId!=ownerId)
		{
			Main.scene.Stop(otherId, true);
		}
		return true;
	}
	// Moving back and others to primary or secondary actor dependening of its position
	bool MoveXY(ref Command command)
	{
		int screenWidth = 800;
		int screenHeight = 600;
		int pixelsPerUnit = 100;

		int ownerId   = command.firstParameter;
		if(command.firstParameter == Utils.GetHashPositive("primary"))
		{
			ownerId = Utils.GetHashPositive(Main.scene.GetActiveController());
		}
		if(command.firstParameter == Utils.GetHashPositive("secondary"))
		{
			ownerId = Utils.GetHashPositive(Main.scene.GetActiveController() == "petka" ? "vasly" : "petka");
		}

		LogCommand(command);

		float toPosX = (command.secondParameter - ((float)screenWidth / 2)) / pixelsPerUnit;
		float toPosY = (command.thirdParameter - ((float)screenHeight / 2)) / pixelsPerUnit;

		Main.scene.SetMove(ownerId, toPosX, -toPosY);

		return true;	// wait to end
	}
	// Moving back and others to primary or secondary actor dependening of its position
	bool JumpXY(ref Command command)
	{

		LogCommand(command);

		int screenWidth = 800;
		int screenHeight = 600;
		int pixelsPerUnit = 100;

		int ownerId   = command.firstParameter;
		if(command.firstParameter == Utils.GetHashPositive("primary"))
		{
			ownerId = Utils.GetHashPositive(Main.scene.GetActiveController());
		}
		if(command.firstParameter == Utils.GetHashPositive("secondary"))
		{
			ownerId = Utils.GetHashPositive(Main.scene.GetActiveController() == "petka" ? "vasly" : "petka");
		}

		float toPosX = (command.secondParameter - ((float)screenWidth / 2)) / pixelsPerUnit;
		float toPosY = (command.thirdParameter - ((float)screenHeight / 2)) / pixelsPerUnit;

		Main.scene.SetPos(ownerId, toPosX, -toPosY);

		return true;	// wait to end
	}
	// Wait of Animation Frames
	bool WaitAnim(ref Command command)
	{
		LogCommand (command); // Debug log		
		command.listenTime = Main.ui.ShowAnim(command.firstParameter);
		return true;	// switch to next command
	}

	// Wait of Animation Frames complete
	bool CompleteWaitAnim(ref Command command)
	{
		Main.ui.ShowAnim(0);
		return true;	// switch to next command
	}

	// Actor position
	bool Pos(ref Command command)
	{
		LogCommand (command); // Debug log
		Main.scene.SetPos(command.firstParameter, command.secondParameter, command.thirdParameter);
		
		return true;	// switch to next command
	}
	// Play speach animation
	bool SpeakBegin(ref Command command)
	{
		LogCommand (command); // Debug log
		
		// Show mult object in case !location->isShown()
		Main.instance.StatesToggleObject(Main.scene.GetLocationName(), command.firstParameter, true);
			
		Main.scene.SpeakBegin(command.firstParameter);
		
		return true;	// switch to next command
	}
	// End of animation
	bool SpeakEnd(ref Command command)
	{
		LogCommand (command); // Debug log
		Main.scene.SpeakEnd (command.firstParameter);

		return true;	// switch to next command
	}
	// Actor jump to
	bool Jump (ref Command command)
	{
		LogCommand (command); // Debug log

		int objectId = command.firstParameter;
		if(command.firstParameter == Utils.GetHashPositive("primary"))
		{
			objectId = Utils.GetHashPositive(Main.scene.GetActiveController());
		}
		if(command.firstParameter == Utils.GetHashPositive("secondary"))
		{
			objectId = Utils.GetHashPositive(Main.scene.GetActiveController() == "petka" ? "vasly" : "petka");
		}
		Main.scene.Jump(objectId, command.secondParameter);
		return true;
	}

	// Order by Z-cordinates (Background)
	bool SortTo (ref Command command)
	{
		LogCommand (command); // Debug log

		Main.scene.SortTo(command.firstParameter, command.secondParameter);

		return true;
	}	
	// Switch camera to primary actor
	bool SetZoneCam(ref Command command)
	{
		MainCamera mainCamera = UnityEngine.Object.FindObjectOfType<MainCamera>();
		mainCamera.SetLeftRightWidth(command.firstParameter, 0 == command.secondParameter ? false : true);

		return true;
	}

	// Actor is controlled by the player
	bool SetPlayer(ref Command command)
	{	
	   LogCommand (command); // Debug log
	   SceneObject sceneObject = Main.scene.FindSceneObject(command.firstParameter);

	   if (sceneObject != null)
	   {
	   	if (Main.scene.SetActiveController(sceneObject.name))
	   	{
	   		Main.scene.SetActiveControllerName(sceneObject.name);
	   	}
	   	else
	   	{
	   		Main.scene.SetupActiveController();
	   		Debug.LogErrorFormat("SetPlayer: controller {0} not set", sceneObject.name);
	   	}
	   }
	   else
	   {
	   	Debug.LogErrorFormat("SetPlayer: controller {0} not set", command.firstParameter);
	   } 
	   return true;  
	}
	// music volume
	bool SetMusicVolume(ref Command command)
	{
		LogCommand (command);
		Main.instance.MusicSetVolumeOnly(0.01f * command.firstParameter);
		return true;	// switch to next command
	}

	// Wait pphrase of actor
	bool WaitSpeak(ref Command command)
	{
		LogCommand (command);

		float timeFromInterface = 0;

		if(Main.instance.language == Main.Lang.EN)
		{
			var text = Main.strings.GetString(command.secondParameter);
		}
		// The subtitle is set first: without a clip the speaker times the line by its length.
		Main.subtitles.Set(command.firstParameter, command.secondParameter);
		if (Main.scene.GetLocationName() == "Location11" || Main.scene.GetLocationName() == "Location27")
        {
			command.listenTime = speakCompleteTime + Main.speak.Set(command.firstParameter, command.secondParameter, 1);
		}
        else if (Main.scene.GetLocationName() == "Location12")
        {
        	command.listenTime = speakCompleteTime + Main.speak.Set(command.firstParameter, command.secondParameter, 2);
        }
        else
        {
        	command.listenTime = speakCompleteTime + Main.speak.Set(command.firstParameter, command.secondParameter);
        }
		
		Main.subtitles.Set (command.firstParameter, command.secondParameter, command.listenTime);

		if(timeFromInterface > command.listenTime)
		{
			command.listenTime = timeFromInterface;
		}

		if (0 != command.thirdParameter) 
		{
			Main.instance.StatesSetAnimation (null, command.firstParameter, command.thirdParameter, 0);
		}

		return true;	// wait to end
	}
	// Complete playing phrase of actor
	bool CompleteWaitSpeak(ref Command command)
	{
		if (Main.speak.IsPlaying ())
			return false;	// sounging is not ready yet
		Main.subtitles.Remove();
		return true;	// switch to next command
	}
	// Stop playing phrase of actor
	bool SkipWaitSpeak(ref Command command)
	{
		Main.subtitles.Remove();
		Main.speak.Remove ();
		return true;	// switch to next command
	}

	/// <summary>
	/// Same as WaitSpeak, except the third and fourth parameters also go to Main.speak.Set; the
	/// waitMULT expansion fills them with the MULT object and the setting index.
	/// </summary>
	bool WaitSpeakLipsing(ref Command command)
	{
		LogCommand(command);

		float timeFromInterface = 0;

		if(Main.instance.language == Main.Lang.EN){
			var text = Main.strings.GetString(command.secondParameter);
		}

		Main.subtitles.Set(command.firstParameter, command.secondParameter);
		if (Main.scene.GetLocationName() == "Location11" || Main.scene.GetLocationName() == "Location27")
        {
			command.listenTime = speakCompleteTime + Main.speak.Set(command.firstParameter, command.secondParameter, 1, command.thirdParameter, command.fourthParameter);
		}
        else if (Main.scene.GetLocationName() == "Location12")
        {
        	command.listenTime = speakCompleteTime + Main.speak.Set(command.firstParameter, command.secondParameter, 2, command.thirdParameter, command.fourthParameter);
        }
        else
        {
        	command.listenTime = speakCompleteTime + Main.speak.Set(command.firstParameter, command.secondParameter, 0, command.thirdParameter, command.fourthParameter);
        }
		
		Main.subtitles.Set (command.firstParameter, command.secondParameter, command.listenTime);

		if(timeFromInterface > command.listenTime)
		{
			command.listenTime= timeFromInterface;
		}

		if (0 != command.thirdParameter) 
		{
			Main.instance.StatesSetAnimation (null, command.firstParameter, command.thirdParameter, 0);
		}

		return true;	// wait to end
	}

	bool CompleteWaitSpeakLipsing(ref Command command)
	{
		if (Main.speak.IsPlaying ())
			return false;	// sounging is not ready yet
		Main.subtitles.Remove();
		return true;	// switch to next command
	}
	
	bool SkipWaitSpeakLipsing(ref Command command)
	{
		Main.subtitles.Remove();
		Main.speak.Remove ();
		return true;	// switch to next command
	}
	// Wait of Animation
	bool WaitAnimation(ref Command command)
	{
		LogCommand (command); // Debug log
		command.listenTime = Main.instance.StatesSetAnimation (null, command.firstParameter, command.secondParameter, command.thirdParameter);
		return true;	// wait to end
	}
	// Stop playing animation
	bool SkipWaitAnimation(ref Command command)
	{
		return Main.instance.StatesSkipAnimation(command.firstParameter);
	}
	// Complete of animation
	bool CompleteWaitAnimation(ref Command command)
	{
		return true;	// switch to next command
	}

	// MULT //
	// Wait of Animation MULT
	bool WaitAnimationMULT(ref Command command)
	{
		LogCommand(command); // Debug log
		command.listenTime = Main.instance.StatesSetAnimationMULT(null, command.firstParameter, command.secondParameter, command.thirdParameter, 0 == command.fourthParameter ? false : true);
		return true;	// wait to end
	}

	// Stop animation MULT
	bool StopAnimationMULT(ref Command command)
	{
		LogCommand(command);
		Main.instance.StatesStopAnimationMULT(null, command.firstParameter, command.secondParameter);
		return true;	// wait to end
	}

	// Stop playing animation MULT
	bool SkipWaitAnimationMULT (ref Command command)
	{
		return Main.instance.StatesSkipAnimation (command.firstParameter);
	}
	// Complete of animation
	bool CompleteWaitAnimationMULT (ref Command command)
	{
		return true;	// switch to next command
	}
	// Simple animation MULT
	bool AnimationMULT(ref Command command)
	{
		LogCommand (command); // Debug log

		command.listenTime = 0.0f;

		if(Utils.GetHashPositive("in") == command.thirdParameter)	// foreign animation
		{
			// Find scene
			var locationName = FindLocationName(command.fourthParameter);

			// Lipsing not suort here, skip lipsinglayer asignment
			if (locationName!=null)
			{
				Main.instance.StatesSetAnimationMULT(locationName, command.firstParameter, command.secondParameter, command.thirdParameter, 0 == command.fourthParameter ? false : true);
			}
			else
			{
				Debug.LogError("ScenarioCommands:Animation:location name is not found");
			}
		}
		else
		{					
			Main.instance.StatesSetAnimationMULT(null, command.firstParameter, command.secondParameter, command.thirdParameter, 0 == command.fourthParameter ? false : true);
		}			
			
		return true;	// switch to next command
	}

	/// <summary>
	/// Accepts words of the form l7, l07, Location7 or Location07 for numbers 1 to 256 by comparing
	/// hashes, and returns the name padded to two digits below 10. Example: the hash of "l7" gives
	/// "Location07", and the hash of "Location12" gives "Location12". Returns null when nothing
	/// matches, after up to 1024 comparisons.
	/// </summary>
	string FindLocationName(int parameter)
	{
		for (int i = 1; i <= 256; ++i)
		{
			if (	Utils.GetHashPositive("l"+i)==parameter
				|| 	Utils.GetHashPositive("l0"+i)==parameter
				||	Utils.GetHashPositive("Location"+i)==parameter
				||	Utils.GetHashPositive("Location0"+i)==parameter
			)
			{
				if (i<10)
					return "Location0" + i;
				else
					return "Location" + i;
			}
		}
		return null;
	}


	// Order by Z-cordinates (Sprite)
	bool ChangeZ(ref Command command)
	{
		Main.scene.setZPos(command.firstParameter, command.secondParameter);
		return true;	// switch to next command
	}

	// Change cursor
	bool ChangeCursor(ref Command command)
	{
		Main.scene.ChangeCursor(command.firstParameter, command.secondParameter);
		return true;	// switch to next command
	}
	// Lock saving
	bool lockSave(ref Command command)
	{
		Main.instance.save = false;
		return true;	// switch to next command
	}
	// Unlock saving
	bool unlockSave(ref Command command)
	{
		Main.instance.save = true;
		return true;	// switch to next command
	}
	// Save game
	bool SaveScene(ref Command command)
	{
		Main.scene.SetStatus(StatusScene.UNLOCK);
    	Main.instance.UnloadGameFalse();
		Main.instance.StatesSave(0);
		Main.scene.SetStatus(StatusScene.RUN_SCENARIO);
		return true;	// switch to next command
	}

	/// <summary>
	/// Runtime form of the expansion in replacePlayScenarioObject. Load(string) replaces these
	/// lines before parsing, so this runs for lines that reach parsing unexpanded, such as scripts
	/// given to the other Load overloads. It uses the same action mapping, and the object must
	/// exist.
	/// </summary>
	bool PlayScenarioObject(ref Command command)
	{
		LogCommand(command);

		SceneObject sceneObject = Main.scene.FindSceneObject(command.secondParameter);
		Action elementAction = Action.toClick;

		if(command.firstParameter == Utils.GetHashPositive("toClick"))
		{
			elementAction = Action.toClick;
		}

		if(command.firstParameter == Utils.GetHashPositive("toWatch"))
		{
			elementAction = Action.toWatch;
		}

		if(command.firstParameter == Utils.GetHashPositive("toWatchP"))
		{
			elementAction = Action.toWatchP;
		}

		if(command.firstParameter == Utils.GetHashPositive("toWatchV"))
		{
			elementAction = Action.toWatchV;
		}

		if(command.firstParameter == Utils.GetHashPositive("toWatchA"))
		{
			elementAction = Action.toWatchA;
		}

		if(command.firstParameter == Utils.GetHashPositive("toSpeak"))
		{
			elementAction = Action.toSpeak;
		}

		if(command.firstParameter == Utils.GetHashPositive("toSpeakP"))
		{
			elementAction = Action.toSpeakP;
		}

		if(command.firstParameter == Utils.GetHashPositive("toSpeakV"))
		{
			elementAction = Action.toSpeakV;
		}

		if(command.firstParameter == Utils.GetHashPositive("toSpeakA"))
		{
			elementAction = Action.toSpeakA;
		}

		if(command.firstParameter == Utils.GetHashPositive("toTake"))
		{
			elementAction = Action.toTake;
		}

		if(command.firstParameter == Utils.GetHashPositive("toTakeP"))
		{
			elementAction = Action.toTakeP;
		}

		if(command.firstParameter == Utils.GetHashPositive("toTakeV"))
		{
			elementAction = Action.toTakeV;
		}

		if(command.firstParameter == Utils.GetHashPositive("toTakeA"))
		{
			elementAction = Action.toTakeA;
		}
												  
		if(command.firstParameter == Utils.GetHashPositive("toUse"))
		{
			elementAction = Action.toUse;
		}

		if(command.firstParameter == Utils.GetHashPositive("toUseP"))
		{
			elementAction = Action.toUseP;
		}

		if(command.firstParameter == Utils.GetHashPositive("toUseV"))
		{
			elementAction = Action.toUseV;
		}

		if(command.firstParameter == Utils.GetHashPositive("toUseA"))
		{
			elementAction = Action.toUseA;
		}

		Main.scene.ExecuteScenarioStr(elementAction, sceneObject.name, null);
		return true;	// switch to next command
	}

	bool UnlockingAchievement(ref Command command)
	{
		LogCommand(command);

		Main.instance.UnlockAchievement(command.firstParameter);
		return true;	// switch to next command
	}

	// Fade out/in completion
	bool WaitFader(ref Command command)
	{
		// Waits the duration SetFader returns; CompleteWaitFader then polls until the fader
		// reports ready before removing it.
		LogCommand (command); // Debug log
		command.listenTime = Main.ui.SetFader (command.firstParameter);
		return true;	// wait to end
	}
	bool CompleteWaitFader(ref Command command)
	{
		if (!Main.ui.CheckFader ())
			return false;	// fader is not ready yet
		Main.ui.RemoveFader ();
		return true;	// wait to end
	}

	// true = OR; false = AND
	// Условия для Или и И (Свойственно исползованию {действия/предмета/состояния}( {[и/или] действия/предмета/состояния})
	bool InterpretResult(ref Command command, ref string text)
	{
		// Four trailing zeros pad the list so a term near the end can look four slots ahead; each
		// padding zero is a false term ORed in, which changes nothing.
		int[]	commandList = {command.firstParameter, command.secondParameter, command.thirdParameter, command.fourthParameter, command.parameter5, command.parameter6, command.parameter7, command.parameter8, 0, 0, 0, 0};
		bool result = false;
		bool orCondition = true;
		bool notCondition = false;
		bool value; // is true
		int commandListIndex = 0;
		// log
		int exressionLength = 0;
		
		// Runs while a full five-slot window fits, so terms start at slots 0 to 7; multi-word
		// terms advance commandListIndex past the words they consume.
		for(;commandListIndex+4<commandList.Length;)
		{
			int currentLogIndex = commandListIndex++;
			int subject   = commandList[currentLogIndex];
			int firstParameter  = commandList[currentLogIndex+1];
			int secondParameter = commandList[currentLogIndex+2];
			int thirdParameter  = commandList[currentLogIndex+3];
			int fourthParameter = commandList[currentLogIndex+4];
			if (Utils.GetHashPositive("and")==subject) // and
			{
				orCondition = false;
				continue;
			}
			else if (Utils.GetHashPositive("not")==subject) // not
			{
				notCondition = true;
				continue;
			}
			if (0<exressionLength)
			{
				if (orCondition)
				{
					text += " or";
				}
				else
				{
					text += " and";
				}
			}

			if (notCondition)
			{
				text += " not";
			}

			if (Utils.GetHashPositive("in")==subject)
			{
				Debug.LogError("ScenarioCommands:InterpretResult: 'in' parameter is not expected");
				continue;
			}
			exressionLength++;
			switch (subject)
			{
				case 0: // false value
					value = false;
					text += " [0]";
					break;
				case 1: // true value
					value = true;
					text += " [1]";
					break;
				default:
					value = false;
					// Inventory
					var inventoryItem = Main.instance.InventoryFindType(subject);
					// Inventory is checked first, so a word naming both an inventory type and a
					// scene object is treated as an item, true when held in the current inventory.
					if (inventoryItem!=null)
					{
						value = (null != Main.instance.InventoryFind(subject, Main.scene.GetInventoryID()));
						text += " [" + Main.strings.FindObjectName(Utils.GetHashPositive(inventoryItem.name));
					if (!value)					
						text += " is false";
						text += "]";
						break;			
					}
					// Location name
					var locationName = FindLocationName(subject);
					if (locationName!=null)
					{				
						// A location word is true when that location's state is completely stored.
						value = Main.instance.StatesFindCompletelyStoredLocationState(locationName);
						text += " [" + locationName;
						if (!value)					
							text += " is false";
						text += "]";
						break;						
					}

					var objectId = subject;

					// Однопараметрическое условие //
					if (Utils.GetHashPositive("in")==firstParameter)
					{
						locationName = FindLocationName(secondParameter);
						// MULT // check in or out
						
						if (locationName!=null)
						{

							// Consumes "in" and the location word; the object's toggle state there
							// is the value.
							commandListIndex+=2;
							
							value = Main.instance.StatesGetToggleObject(locationName, objectId);
							text +=" [" + Main.strings.FindObjectName(objectId);
							if (!value)					
								text +="  is false";
							text +="in " + locationName;
							text += "]";
							break;
						}
						else
						{			
							var animationId = subject;
							var sceneId = secondParameter;

							if (Utils.GetHashPositive("in")==thirdParameter)
							{
								locationName = FindLocationName(fourthParameter);
							
								if (locationName==null)
								{
									commandListIndex+=4;
									value = false;
									Debug.LogError("ScenarioCommands:InterpretResult: 'location' is expected in \"animation in object in location\"");
									break;
								}

								// Consumes "in", the object, "in" and the location.
								commandListIndex+=4;
								
								value = Main.instance.StatesGetAnimation(locationName, sceneId, animationId);
								text +=" [animation in" + Main.strings.FindObjectName(sceneId);
								if (!value)					
									text +="  is false";
								text +="in " + locationName;
								text += "]";
								break;
							}
							
							// Consumes "in" and the object; the animation is checked in the
							// current location.
							commandListIndex+=2;
							value = Main.instance.StatesGetAnimation(null, sceneId, animationId);
							text +=" [animation in" + Main.strings.FindObjectName(sceneId);
							if (!value)					
								text +="  is false";
							text += "]";
							break;
						}
					}

					
					// однопанаметрическое условие с проверкой 
					value = Main.instance.StatesGetToggleObject(null, objectId);
					text +=" [" + Main.strings.FindObjectName(objectId);
					if (!value)					
						text +="  is false";
					text += "]";
					break;
			}

			if (notCondition)
			{
				value = !value;
			}
			if (orCondition) // or
			{
				result |= value;
			}
			else // and
			{
				result &= value;			
			}
			orCondition = true;
			notCondition = false;
		}
		return result;
	}
    
	// Has location of current scenario
	bool IfLocation(ref Command command)
	{
		bool result = (command.firstParameter == Utils.GetHashPositive(Main.scene.GetLocationName()));		
		if (!result)
			SwitchState(States.moveToEndOrElseCommand);
		return result;
	}

	// Has not location of current scenario      
	bool IfNLocation(ref Command command)
	{
		bool result = (command.firstParameter!=Utils.GetHashPositive(Main.scene.GetLocationName()));		
		if (!result)
			SwitchState(States.moveToEndOrElseCommand);
		return result;
	}

	// Checking of active actor
	bool IfController(ref Command command)
	{
		bool result = (command.firstParameter == Utils.GetHashPositive(Main.scene.GetActiveController()));		
		if (!result)
			SwitchState(States.moveToEndOrElseCommand);
		return result;
	}

	// Checking of active actor
	bool IfNController(ref Command command)
	{
		// With no active controller the check fails.
		var physicalObjName = Main.scene.GetActiveController(); 
		bool result = (physicalObjName!=null) && (command.firstParameter != Utils.GetHashPositive(physicalObjName));		
		if (!result)
			SwitchState(States.moveToEndOrElseCommand);
		return result;
	}

	// Условие
	bool IfStatement(ref Command command)	// simple if
	{
		string text = string.Empty;
		bool result = InterpretResult (ref command, ref text);

		if (!result)
		{
			SwitchState(States.moveToEndOrElseCommand);
		}

		return false;
	}

	// Условие = Not
	bool IfNStatement(ref Command command)	// simple if not
	{
		string text = string.Empty;
		bool result = !InterpretResult (ref command, ref text);

		if (!result)
			SwitchState(States.moveToEndOrElseCommand);
		return false;
	}
	// При взятом предмете
	bool IfINHandStatement(ref Command command)	// simple if
	{
		bool result = Main.ui.GetInHand(command.firstParameter);
		if (!result)
			SwitchState(States.moveToEndOrElseCommand);
		return false;
	}

	// Не взятый предмет
	bool IfNINHandStatement(ref Command command)	// simple if
	{
		bool result = !Main.ui.GetInHand(command.firstParameter);
		if (!result)
			SwitchState(States.moveToEndOrElseCommand);
		return false;
	}
    // Условие значение
    bool IfValueStatement(ref Command command)	// simple if
	{
		bool result = Main.instance.ValuesFind(command.firstParameter, command.secondParameter);
		if (0<command.thirdParameter)
			result |= Main.instance.ValuesFind(command.firstParameter, command.thirdParameter);	
		if (0<command.fourthParameter)
			result |= Main.instance.ValuesFind(command.firstParameter, command.fourthParameter);	
		if (0<command.parameter5)
			result |= Main.instance.ValuesFind(command.firstParameter, command.parameter5);	
		if (0<command.parameter6)
			result |= Main.instance.ValuesFind(command.firstParameter, command.parameter6);	
		if (0<command.parameter7)
			result |= Main.instance.ValuesFind(command.firstParameter, command.parameter7);	
		if (0<command.parameter8)
			result |= Main.instance.ValuesFind(command.firstParameter, command.parameter8);	
		if (!result)
			SwitchState(States.moveToEndOrElseCommand);
		return false;
	}
	// Условие значение = Not
	bool IfNValueStatement(ref Command command)	// simple if not
	{	
		bool result = !Main.instance.ValuesFind(command.firstParameter, command.secondParameter);
		if (0<command.thirdParameter)
			result &= !Main.instance.ValuesFind(command.firstParameter, command.thirdParameter);	
		if (0<command.fourthParameter)
			result &= !Main.instance.ValuesFind(command.firstParameter, command.fourthParameter);	
		if (0<command.parameter5)
			result &= !Main.instance.ValuesFind(command.firstParameter, command.parameter5);	
		if (0<command.parameter6)
			result &= !Main.instance.ValuesFind(command.firstParameter, command.parameter6);	
		if (0<command.parameter7)
			result &= !Main.instance.ValuesFind(command.firstParameter, command.parameter7);	
		if (0<command.parameter8)
			result &= !Main.instance.ValuesFind(command.firstParameter, command.parameter8);	
		if (!result)
			SwitchState(States.moveToEndOrElseCommand);
		return false;
	}

	/// <summary>
	/// The second parameter is a string id whose text is the skin name checked on the object given
	/// first.
	/// </summary>
	bool IfSkin(ref Command command)	// simple if
	{
		var name = Main.strings.GetString(command.secondParameter);
		bool isSkinResult = Main.scene.isSkin(command.firstParameter, name);
		if (!isSkinResult)
			SwitchState(States.moveToEndOrElseCommand);
		return false;
	}
	// Условие = Not
	bool IfNSkin(ref Command command)	// simple if not
	{
		var name = Main.strings.GetString(command.secondParameter);
		bool isSkinResult = !Main.scene.isSkin(command.firstParameter, name);
		if (!isSkinResult)
			SwitchState(States.moveToEndOrElseCommand);
		return false;
	}
	// Условие определения переменной
	bool IfDefStatement(ref Command command)	// ifdef statement
	{
		bool result = Main.instance.VariablesFind(command.firstParameter);
		if (0<command.secondParameter)
			result |= Main.instance.VariablesFind(command.secondParameter);	
		if (0<command.thirdParameter)
			result |= Main.instance.VariablesFind(command.thirdParameter);	
		if (0<command.fourthParameter)
			result |= Main.instance.VariablesFind(command.fourthParameter);	

		if (!result)
		{
			SwitchState(States.moveToEndOrElseCommand);
		}
			
		return false;
	}
	/// <summary>
	/// True when at least one listed variable is undefined, since the negations are ORed.
	/// </summary>
	bool IfNDefStatement(ref Command command)	// ifndef statement
	{
		bool result = !Main.instance.VariablesFind(command.firstParameter);
		if (0<command.secondParameter)
			result |= !Main.instance.VariablesFind(command.secondParameter);	
		if (0<command.thirdParameter)
			result |= !Main.instance.VariablesFind(command.thirdParameter);	
		if (0<command.fourthParameter)
			result |= !Main.instance.VariablesFind(command.fourthParameter);	
		if (!result)
			SwitchState(States.moveToEndOrElseCommand);
		return false;
	}
    // Переменные
	bool DefineStatement(ref Command command)	// local define statement
	{
		Main.instance.VariablesAdd(command.firstParameter);
		if (0<command.secondParameter)
			Main.instance.VariablesAdd(command.secondParameter);
		if (0<command.thirdParameter)
			Main.instance.VariablesAdd(command.thirdParameter);
		if (0<command.fourthParameter)
			Main.instance.VariablesAdd(command.fourthParameter);
		return false;
	}
    // Переменные
	bool ValueStatement(ref Command command)	// local value statement
	{
		Main.instance.ValueAdd(command.firstParameter,command.secondParameter);
		return false;
	}

	bool UndefStatement(ref Command command)	// local undefine statement
	{
		Main.instance.VariablesRemove(command.firstParameter);
		if (0<command.secondParameter)
			Main.instance.VariablesRemove(command.secondParameter);
		if (0<command.thirdParameter)
			Main.instance.VariablesRemove(command.thirdParameter);
		if (0<command.fourthParameter)
			Main.instance.VariablesRemove(command.fourthParameter);
		return false;
	}

	// System
	bool ElseStatement(ref Command command)
	{
		SwitchState(States.moveToEndCommand);
		return false;
	}

	/// <summary>
	/// Ends the scenario through endScenario; any queued scene change still happens in Unload.
	/// </summary>
	bool ReturnStatement(ref Command command)
	{
		SwitchState(States.endScenario);
		return false;
	}

	bool TraceStatement(ref Command command)
	{
		return false;
	}

	/// <summary>
	/// Enables the single-click abort in SkipCommand until Unload or Initialize clears it.
	/// </summary>
	bool AbortOnClick(ref Command command)
	{
		abortOnClick = true;
		return false;
	}
}
