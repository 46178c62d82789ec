/*
 * Sends gameplay, store and navigation events to two analytics back ends: design and business
 * events through GA.API, and keyed events through MobclickAgent. Callers use the Track overloads
 * or TrackUnitAndActionSelect, which all go through TrackEvent. TrackEvent does nothing unless the
 * "analytics" setting in DataManager.settings is 1. Each event type reads whatever it needs from
 * GameManager, PlayerController, DataManager or SManager when it fires, so callers must send an
 * event while that state still reflects the moment being recorded. One static dictionary holds the
 * key/value payload and is reused by every call, including the calls TrackEvent makes to itself.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent (typeof (GA_SystemTracker))]
class TrackManager {
    /// <summary>
    /// A shared payload for MobclickAgent events, cleared at the start of every TrackEvent call.
    /// Its keys are added with Add, so a case that added the same key twice would throw. A nested
    /// Track call wipes it, which is why the nested calls inside TrackEvent come only after the
    /// outer event has been sent.
    /// </summary>
    private static Dictionary<string, string> stringData = new Dictionary<string, string>();
    /// <summary>
    /// Holds the most recently formatted level or survival duration. It is rebuilt from whole
    /// seconds just before each use, so nothing carries over between events.
    /// </summary>
    private static System.TimeSpan time = new System.TimeSpan(0,0,0);

    /// <summary>
    /// The shorter overloads fill the missing value, category and extra arguments with 0, so for a
    /// bare Track(name) any case that reads eventValue or eventCategory sees 0.
    /// </summary>
    internal static void Track(trackEventNames eventName) {
        TrackEvent(eventName, 0, 0, 0);
    }

    internal static void Track(trackEventNames eventName, int eventValue) {
        TrackEvent(eventName, eventValue, 0, 0);
    }

    internal static void Track(trackEventNames eventName, int eventValue, int eventCategory) {
        TrackEvent(eventName, eventValue, eventCategory, 0);
    }

    internal static void TrackError(string eventName, string message) {
    }

	/// <summary>
	/// Sends one selectUnit or selectAction event for every entry in the GUI's selected-button
	/// tables, passing the button's objectType as eventValue. It does nothing if
	/// GuiManager.instance is null.
	/// </summary>
	internal static void TrackUnitAndActionSelect(){
		//Units
		if(GuiManager.instance != null){
			// The select cases read the object type from eventValue, not eventCategory, so the
			// type is passed as the second argument here.
			foreach(var selectedUnit in GuiManager.instance.selectedUnitButtonTable){
				Track(trackEventNames.selectUnit, (int)selectedUnit.Value.objectType);
			}
			foreach(var selectedAction in GuiManager.instance.selectedActionButtonTable){
				Track(trackEventNames.selectAction, (int)selectedAction.Value.objectType);
			}
		}
	}

    /// <summary>
    /// Maps each event name to one or more analytics calls. eventValue and eventCategory mean
    /// different things per case: a level, a price, a percentage, a page or an objectTypes value
    /// cast from an int. Event names listed with only a break send nothing.
    /// </summary>
    private static void TrackEvent(trackEventNames eventName, int eventValue, int eventCategory, int extra = 0) {
        // This setting gates every event, including the nested Track calls made from the defeat,
        // victory and levelExit cases.
        if(DataManager.settings["analytics"] == 1){
            // Clearing first lets each case Add its keys without colliding with keys left over
            // from the previous event.
            stringData.Clear();
            switch(eventName){
                case(trackEventNames.cracked):{
                    // The cracked event is followed at once by GA_Queue.ForceSubmit and sends
                    // nothing through MobclickAgent.
                    GA.API.Design.NewEvent("Cracked", 1F);
                    GA_Queue.ForceSubmit();
                    break;
                }
                case(trackEventNames.settingsMusic):{
                    break;
                }
                case(trackEventNames.settingsSFX):{
                    break;
                }
                case(trackEventNames.settingsVibration):{
                    break;
                }
                case(trackEventNames.settingsTutorial):{
                    break;
                }
                case(trackEventNames.settingsFacebook):{
                    break;
                }
                case(trackEventNames.newSaveSlot):{
                    break;
                }
                case(trackEventNames.deleteSaveSlot):{
                    break;
                }
                case(trackEventNames.analytics):{
                    break;
                }
                case(trackEventNames.levelSelect):{
                    break;
                }
                case(trackEventNames.upgradeUnit):{
                    // For upgrades, eventCategory carries the objectTypes value and eventValue the
                    // new level. For example, category cast to a type named X with level 3 gives
                    // the design event "Upgrade:Unit:X" with value 3 and the payload
                    // Category=animal, Type=X, Level=3.
                    GA.API.Design.NewEvent("Upgrade:Unit:" + ((objectTypes)eventCategory).ToString(), (float)eventValue);
                    stringData.Add("Category", "animal");
                    stringData.Add("Type", ((objectTypes)eventCategory).ToString());
                    stringData.Add("Level", eventValue.ToString());
                    MobclickAgent.onEvent("Upgrade", stringData);
                    // Besides the keyed Upgrade event, a counter event named UpgradeQuantity is
                    // sent with the type name as its label and a count of 1.
                    MobclickAgent.onEvent("UpgradeQuantity", ((objectTypes)eventCategory).ToString(), 1);
                    break;
                }
                case(trackEventNames.upgradeAction):{
                    GA.API.Design.NewEvent("Upgrade:Action:" + ((objectTypes)eventCategory).ToString(), (float)eventValue);
                    stringData.Add("Category", "skill");
                    stringData.Add("Type", ((objectTypes)eventCategory).ToString());
                    stringData.Add("Level", eventValue.ToString());
                    MobclickAgent.onEvent("Upgrade", stringData);
                    MobclickAgent.onEvent("UpgradeQuantity", ((objectTypes)eventCategory).ToString(), 1);
                    break;
                }
                // Reset events carry the same payload shape as upgrades but go to UpgradeReset and
                // send no quantity counter.
                case(trackEventNames.upgradeResetUnit):{
                    GA.API.Design.NewEvent("UpgradeReset:Unit:" + ((objectTypes)eventCategory).ToString(), (float)eventValue);
                    stringData.Add("Category", "animal");
                    stringData.Add("Type", ((objectTypes)eventCategory).ToString());
                    stringData.Add("Level", eventValue.ToString());
                    MobclickAgent.onEvent("UpgradeReset", stringData);
                    break;
                }
                case(trackEventNames.upgradeResetAction):{
                    GA.API.Design.NewEvent("UpgradeReset:Action:" + ((objectTypes)eventCategory).ToString(), (float)eventValue);
                    stringData.Add("Category", "skill");
                    stringData.Add("Type", ((objectTypes)eventCategory).ToString());
                    stringData.Add("Level", eventValue.ToString());
                    MobclickAgent.onEvent("UpgradeReset", stringData);
                    break;
                }
                case(trackEventNames.selectUnit):{
                    GA.API.Design.NewEvent("Select:Unit:" + ((objectTypes)eventValue).ToString());
                    stringData.Add("Category", "animal");
                    stringData.Add("Type", ((objectTypes)eventValue).ToString());
                    MobclickAgent.onEvent("Selection", stringData);
                    MobclickAgent.onEvent("SelectionQuantity", ((objectTypes)eventValue).ToString(), 1);
                    break;
                }
                case(trackEventNames.removeUnit):{
                    break;
                }
                case(trackEventNames.selectAction):{
                    GA.API.Design.NewEvent("Select:Action:" + ((objectTypes)eventValue).ToString());
                    stringData.Add("Category", "skill");
                    stringData.Add("Type", ((objectTypes)eventValue).ToString());
                    MobclickAgent.onEvent("Selection", stringData);
                    MobclickAgent.onEvent("SelectionQuantity", ((objectTypes)eventValue).ToString(), 1);
                    break;
                }
                case(trackEventNames.removeAction):{
                    break;
                }
                case(trackEventNames.balanceSpawn):{
                    // ToString("D2") pads the level to two digits, so level 3 produces "Level
                    // 03:Game:BalanceSpawn" here and "Level_03" in the payload.
                    GA.API.Design.NewEvent("Level " + GameManager.level.ToString("D2") + ":Game:BalanceSpawn", (float)GameManager.instance.balanceSpawnAmount);
                    GA.API.Design.NewEvent("BalanceSpawnEvents", (float)GameManager.instance.balanceSpawnAmount);
                    stringData.Add("Level", "Level_" + GameManager.level.ToString("D2"));
                    stringData.Add("Quantity", GameManager.instance.balanceSpawnAmount.ToString());
                    MobclickAgent.onEvent("BalanceSpawn", stringData);
                    break;
                }
                case(trackEventNames.defeat):{
                    // The defeat cause is inferred from player health. At 0 or below it counts as
                    // player death, and any other defeat is recorded as the home tree being lost.
                    // Both paths log levelTime as the value.
                    if(PlayerController.instance.health <= 0){
                        GA.API.Design.NewEvent("Level " + GameManager.level.ToString("D2") + ":Game:Defeat:PlayerDeath", GameManager.instance.levelTime);
                        GA.API.Design.NewEvent("DefeatEvents:PlayerDeath", (float)GameManager.level);
                        stringData.Add("DefeatType", "playerDeath");
                    }else{
                        GA.API.Design.NewEvent("Level " + GameManager.level.ToString("D2") + ":Game:Defeat:HomeTree", GameManager.instance.levelTime);
                        GA.API.Design.NewEvent("DefeatEvents:HomeTree", (float)GameManager.level);
                        stringData.Add("DefeatType", "homeTree");
                    }
                    GA.API.Design.NewEvent("Level " + GameManager.level.ToString("D2") + ":Game:Collect:Acorn", (float)GameManager.instance.acornLevelCollected);
                    stringData.Add("Category", "defeat");
                    stringData.Add("Level", "Level_" + GameManager.level.ToString("D2"));
                    stringData.Add("AcornCollect", GameManager.instance.acornLevelCollected.ToString());
                    stringData.Add("FoodLeft", GameManager.instance.foodAmount.ToString());
                    stringData.Add("PowerUp", PowerUpString());
                    stringData.Add("Consume", ConsumeString());
                    // Elapsed level time is rounded to whole seconds before it is formatted. For
                    // example, 125.4 s becomes 125 and is stored as "00:02:05".
                    time = new System.TimeSpan(0,0,Mathf.RoundToInt(Time.time - GameManager.instance.levelStart));
                    stringData.Add("Time",time.ToString());
                    // The duration argument goes through Convert.ToInt64 on the float difference,
                    // which rounds to the nearest whole number rather than truncating. Defeat and
                    // victory both report to the same LevelComplete event and are told apart by
                    // the Category key.
                    MobclickAgent.onEventDuration("LevelComplete", stringData, System.Convert.ToInt64(Time.time - GameManager.instance.levelStart));
                    MobclickAgent.onEventDuration("DefeatQuantity", "Level_" + GameManager.level.ToString("D2"), 1);
                    // This nested call clears stringData, so it must stay after the LevelComplete
                    // send above. It only fires when at least one balance spawn happened in the
                    // level.
                    if(GameManager.instance.balanceSpawnAmount > 0){
                        Track(trackEventNames.balanceSpawn);
                    }
                    break;
                }
                case(trackEventNames.victory):{
                    GA.API.Design.NewEvent("Level " + GameManager.level.ToString("D2") + ":Game:Victory", (float)eventValue);
                    // eventValue is bucketed by its upper bound: below 35 logs VictoryEvents:35,
                    // 35 to 59 logs VictoryEvents:60, and 60 or more logs VictoryEvents:100. For
                    // example, 47 lands in VictoryEvents:60. Each bucket records the level number
                    // as its value.
                    if(eventValue < 35){
                        GA.API.Design.NewEvent("VictoryEvents:35", (float)GameManager.level);
                    }else if(eventValue < 60){
                        GA.API.Design.NewEvent("VictoryEvents:60", (float)GameManager.level);
                    }else{
                        GA.API.Design.NewEvent("VictoryEvents:100", (float)GameManager.level);
                    }
                    GA.API.Design.NewEvent("Level " + GameManager.level.ToString("D2") + ":Game:Collect:Acorn", (float)GameManager.instance.acornLevelCollected);
                    stringData.Add("Category", "victory");
                    stringData.Add("Level", "Level_" + GameManager.level.ToString("D2"));
                    // The same eventValue that chose the bucket above is stored under TreePercent.
                    stringData.Add("TreePercent", eventValue.ToString());
                    stringData.Add("AcornCollect", GameManager.instance.acornLevelCollected.ToString());
                    stringData.Add("FoodLeft", GameManager.instance.foodAmount.ToString());
                    stringData.Add("PowerUp", PowerUpString());
                    stringData.Add("Consume", ConsumeString());
                    time = new System.TimeSpan(0,0,Mathf.RoundToInt(Time.time - GameManager.instance.levelStart));
                    stringData.Add("Time",time.ToString());
                    MobclickAgent.onEventDuration("LevelComplete", stringData, System.Convert.ToInt64(Time.time - GameManager.instance.levelStart));
                    MobclickAgent.onEventDuration("VictoryQuantity", "Level_" + GameManager.level.ToString("D2"), 1);
                    if(GameManager.instance.balanceSpawnAmount > 0){
                        Track(trackEventNames.balanceSpawn);
                    }
                    break;
                }
                case(trackEventNames.unlock):{
                    break;
                }
                case(trackEventNames.sBuy):{
                    // The price in eventValue is multiplied by 100 for both GA calls but sent
                    // unscaled to MobclickAgent. A price of 6 gives 600 in the design and business
                    // events but Price "6" and a spend of 6 below.
                    GA.API.Design.NewEvent("sBuy:" + ((objectTypes)eventCategory), (float)(eventValue * 100));
                    GA.API.Business.NewEvent("sBuy:" + ((objectTypes)eventCategory), "RMB", eventValue * 100);
                    stringData.Add("Status", "success");
                    stringData.Add("Item", ((objectTypes)eventCategory).ToString());
                    stringData.Add("Price", eventValue.ToString());
                    MobclickAgent.onEventDuration("PurchaseHard", stringData, System.Convert.ToInt64(Time.realtimeSinceStartup));
                    // Only the successful purchase reports hard-currency spend; the failed case
                    // below does not.
                    MobclickAgent.onEvent("HardCurrencySpent", "hard", eventValue);
                    break;
                }
                case(trackEventNames.sBuyFailed):{
                    GA.API.Design.NewEvent("sBuyFailed:" + ((objectTypes)eventCategory), (float)eventValue);
                    stringData.Add("Status", "failed");
                    stringData.Add("Item", ((objectTypes)eventCategory).ToString());
                    // A failed purchase has no price from the caller, so it is looked up by item.
                    // The Price key is added only when the lookup is positive, rounded to an int
                    // by Convert.ToInt32.
                    float price = SManager.GetP(eventCategory);
                    if(price > 0){
                        stringData.Add("Price", System.Convert.ToInt32(price).ToString());
                    }
                    MobclickAgent.onEventDuration("PurchaseHard", stringData, System.Convert.ToInt64(Time.realtimeSinceStartup));
                    break;
                }
                case(trackEventNames.sBuyVerFailed):{
                    GA.API.Design.NewEvent("sBuyVerFailed:" + ((objectTypes)eventCategory), (float)eventValue);
                    break;
                }
                case(trackEventNames.aBuy):{
                    GA.API.Design.NewEvent("aBuy:" + ((objectTypes)eventCategory), (float)eventValue);
                    GA.API.Business.NewEvent("aBuy:" + ((objectTypes)eventCategory), "Acorn", eventValue);
                    // The item name is the objectTypes name with every "inventory" substring
                    // removed.
                    stringData.Add("Item", ((objectTypes)eventCategory).ToString().Replace("inventory",""));
                    stringData.Add("Price", eventValue.ToString());
                    bool isUnit = false;
                    // A linear scan decides whether the bought item is a unit; only units get a
                    // Level entry.
                    for(int i=0; i<DataManager.unitList.Length; i++){
                        if(DataManager.unitList[i] == eventCategory){
                            isUnit = true;
                            break;
                        }
                    }
                    if(isUnit){
                        int index = GameManager.IndexOfInt(DataManager.unlockList, eventCategory);
                        // Level is added only when the unlock index falls within unlockDataList's
                        // length and that entry is not null; otherwise the payload keeps just Item
                        // and Price.
                        if(DataManager.unlockDataList.Length > index && DataManager.unlockDataList[index] != null){
                            stringData.Add("Level", DataManager.unlockDataList[index]["amount"].ToString());
                        }
                    }
                    // This and several other duration events pass seconds since app start, not a
                    // span tied to the event.
                    MobclickAgent.onEventDuration("PurchaseSoft", stringData, System.Convert.ToInt64(Time.realtimeSinceStartup));
                    MobclickAgent.onEvent("SoftCurrencySpent", "soft", eventValue);
                    break;
                }
                case(trackEventNames.notEnoughAcorn):{
                    GA.API.Design.NewEvent("NotEnoughAcorn:" + ((objectTypes)eventCategory).ToString(), (float)eventValue);
                    stringData.Add("Item", ((objectTypes)eventCategory).ToString());
                    stringData.Add("Price", eventValue.ToString());
                    MobclickAgent.onEventDuration("NotEnoughAcorn", stringData, System.Convert.ToInt64(Time.realtimeSinceStartup));
                    break;
                }
                case(trackEventNames.dailyFacebook):{
                    GA.API.Design.NewEvent("Social:Facebook", (float)eventValue);
                    break;
                }
                case(trackEventNames.dailyTwitter):{
                    GA.API.Design.NewEvent("Social:Twitter", (float)eventValue);
                    break;
                }
                case(trackEventNames.rate):{
                    GA.API.Design.NewEvent("Rate", (float)eventValue);
                    break;
                }
                case(trackEventNames.sessionStart):{
                    // Session events record the current game scene's name as the Page.
                    stringData.Add("Page", GameManager.instance.gameScene.ToString());
                    MobclickAgent.onEvent("SessionStart", stringData);
                    break;
                }
                case(trackEventNames.sessionEnd):{
                    stringData.Add("Page", GameManager.instance.gameScene.ToString());
                    MobclickAgent.onEventDuration("SessionEnd", stringData, System.Convert.ToInt64(Time.realtimeSinceStartup));
                    break;
                }
                case(trackEventNames.pageEnter):{
                    // eventValue is cast to pageTypes here, so callers pass a page enum value as
                    // the value argument.
                    GA.API.Design.NewEvent("PageEnter:" + ((pageTypes)eventValue).ToString());
                    stringData.Add("Page", ((pageTypes)eventValue).ToString());
                    MobclickAgent.onEvent("PageEnter", stringData);
                    break;
                }
                case(trackEventNames.pageExit):{
                    GA.API.Design.NewEvent("PageExit:" + ((pageTypes)eventValue).ToString());
                    stringData.Add("Page", ((pageTypes)eventValue).ToString());
                    MobclickAgent.onEvent("PageExit", stringData);
                    break;
                }
                case(trackEventNames.levelEnter):{
                    GA.API.Design.NewEvent("LevelEnter:" + GameManager.level.ToString("D2"));
                    stringData.Add("Level", "Level_" + GameManager.level.ToString("D2"));
                    MobclickAgent.onEvent("LevelEnter", stringData);
                    break;
                }
                case(trackEventNames.levelExit):{
                    // The GA value is the elapsed level seconds, rounded through Convert.ToInt64
                    // before being cast back to float.
                    GA.API.Design.NewEvent("levelExit:" + GameManager.level.ToString("D2"), (float)System.Convert.ToInt64(Time.time - GameManager.instance.levelStart));
                    stringData.Add("Level","Level_" + GameManager.level.ToString("D2"));
                    MobclickAgent.onEventDuration("LevelExit", stringData, System.Convert.ToInt64(Time.time - GameManager.instance.levelStart));
                    // Level 0 is the endless mode. The payload is cleared again so SurvivalTime
                    // carries only Time, built from endlessTimer seconds rather than from
                    // levelStart.
                    if(GameManager.level == 0){//endless mode
                        stringData.Clear();
                        time = new System.TimeSpan(0,0,GameManager.instance.endlessTimer);
                        stringData.Add("Time",time.ToString());
                        MobclickAgent.onEventDuration("SurvivalTime", stringData, System.Convert.ToInt64(Time.time - GameManager.instance.levelStart));
                    }
                    // Both nested calls run after the level exit data has been sent, since each
                    // one clears stringData. They report power-ups and consumables once per level
                    // exit.
                    Track(trackEventNames.powerUpSelect);
                    Track (trackEventNames.consume);
                    break;
                }
                case(trackEventNames.tutorialFinish):{
                    // The tutorial type is decided by the current scene: the map menu counts as
                    // the map tutorial, and every other scene as a level tutorial.
                    if(GameManager.instance.gameScene == gameScenes.mapMenu){
                        GA.API.Design.NewEvent("TutorialFinish:Map", (float)1);
                        stringData.Add("Type", "mapTutorial");
                    }else{
                        GA.API.Design.NewEvent("TutorialFinish:Level", (float)1);
                        stringData.Add("Type", "levelTutorial");
                    }
                    MobclickAgent.onEventDuration("TutorialFinish", stringData, System.Convert.ToInt64(Time.realtimeSinceStartup));
                    break;
                }
                case(trackEventNames.powerUpSelect):{
                    // Each enabled power-up is reported as its own event with a count of 1, so
                    // several can fire in one call, or none.
                    if(GameManager.instance.powerTime){
                        GA.API.Design.NewEvent("PowerupSelect:Time", (float)1);
                        MobclickAgent.onEvent("PowerupSelect", "time", 1);
                    }
                    if(GameManager.instance.powerMagnet){
                        GA.API.Design.NewEvent("PowerupSelect:Magnet", (float)1);
                        MobclickAgent.onEvent("PowerupSelect", "magnet", 1);
                    }
                    if(GameManager.instance.powerPepper){
                        GA.API.Design.NewEvent("PowerupSelect:Pepper", (float)1);
                        MobclickAgent.onEvent("PowerupSelect", "pepper", 1);
                    }
                    if(GameManager.instance.powerBurger){
                        GA.API.Design.NewEvent("PowerupSelect:Burger", (float)1);
                        MobclickAgent.onEvent("PowerupSelect", "burger", 1);
                    }
                    break;
                }
                case(trackEventNames.consume):{
                    // Consumables are reported with their consumed count as the value, and only
                    // when that count is above 0.
                    if(GameManager.instance.melonConsumed > 0){
                        GA.API.Design.NewEvent("Consume:Melon", (float)GameManager.instance.melonConsumed);
                        MobclickAgent.onEvent("Consume", "melon", GameManager.instance.melonConsumed);
                    }
                    if(GameManager.instance.mushroomConsumed > 0){
                        GA.API.Design.NewEvent("Consume:Mushroom", (float)GameManager.instance.mushroomConsumed);
                        MobclickAgent.onEvent("Consume", "mushroom", GameManager.instance.mushroomConsumed);
                    }
                    break;
                }
                case(trackEventNames.newUser):{
                    // New users are keyed only by SystemInfo.deviceModel, in both back ends.
                    GA.API.Design.NewEvent("NewUser:" + SystemInfo.deviceModel);
                    MobclickAgent.onEvent("NewUser", SystemInfo.deviceModel);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Builds a comma-separated list of active power-ups in a fixed order: time, magnet, pepper,
    /// burger. With magnet and burger active it returns "magnet, burger", and with none active it
    /// returns an empty string.
    /// </summary>
    private static string PowerUpString(){
        string t = string.Empty;
        if(GameManager.instance.powerTime){
            t += "time";
        }
        if(GameManager.instance.powerMagnet){
            // AddComma only adds a separator once something is already in the list, so the result
            // never starts with ", ".
            t = AddComma(t);
            t += "magnet";
        }
        if(GameManager.instance.powerPepper){
            t = AddComma(t);
            t += "pepper";
        }
        if(GameManager.instance.powerBurger){
            t = AddComma(t);
            t += "burger";
        }
        return t;
    }

    /// <summary>
    /// Builds the same style of list for consumables with a count above 0, melon before mushroom.
    /// For example, only mushrooms consumed gives "mushroom".
    /// </summary>
    private static string ConsumeString(){
        string t = string.Empty;
        if(GameManager.instance.melonConsumed > 0){
            t += "melon";
        }
        if(GameManager.instance.mushroomConsumed > 0){
            t = AddComma(t);
            t += "mushroom";
        }
        return t;
    }

    /// <summary>
    /// Appends ", " only to non-empty text, so the first item in a list gets no leading separator.
    /// </summary>
    private static string AddComma(string text){
        if(text.Length > 0){
            text += ", ";
        }
        return text;
    }
}
