// The game's texts by key, in English and Chinese.
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Two fixed tables map the same keys to English and Chinese text. GetText and GetOrdinal read the
/// table chosen by the static current field. TranslateStaticText takes its language as an argument
/// and writes straight into scene text meshes. Keys in each initializer must be unique: a repeated
/// key makes Dictionary.Add throw while the static fields are set up, the type then fails to
/// initialize, and every later call into TextManager throws too. A key present in only one table
/// shows as the key itself in the other language.
/// </summary>
internal static class TextManager
{
	// English texts (languages.en)
	private static readonly Dictionary<string, string> en = new Dictionary<string, string>(){
		{"accept", "Accept"},
		{"acorn", "Acorns"},
		{"animal locked", "Find this animal on the map first to unlock it!"},
		{"animals", "Animals"},
		{"back", "Back"},
		{"buy acorn", "Buy Acorns"},
		{"buy item question", "Do you want to buy #amount##title#\nfor #price# acorns?"},
		{"buy reset", "Buy Reset"},
		{"buy", "Buy"},
		{"cancel", "Cancel"},
		{"choose animals", "Choose Animals"},
		{"choose path", "Choose a path!"},
		{"choose skills", "Choose Skills"},
		{"claim", "Claim"},
		{"claimed", "Claimed"},
		{"close", "Close"},
		{"connect to store failed", "Could not connect to the store.\nPlease try again."},
		{"contacting store", "Contacting store"},
		{"continue here", "Continue here"},
		{"continue tutorial", "The tutorial is not finished yet.\nDo you want to continue it?"},
		{"continue", "Continue"},
		{"credits and legal", "Credits & Legal"},
		{"delete slot", "Delete\nthis slot?"},
		{"delete", "Delete"},
		{"done", "Done"},
		{"items", "Items"},
		{"level", "Level"},
		{"new animal", "New Animal!"},
		{"new game", "New Game"},
		{"new highscore", "New Highscore!"},
		{"new reward", "New Reward!"},
		{"new skill", "New Skill!"},
		{"no", "No"},
		{"not enough acorns", "You don't have enough acorns!"},
		{"not enough resets", "You have no upgrade resets left.\nGet one at the market?"},
		{"okay", "Okay"},
		{"pieces of", " x "},
		{"quit", "Quit"},
		{"reset upgrades question", "Reset this upgrade to level 1\nand get your leafs back?"},
		{"reset upgrades", "Reset Upgrades"},
		{"reset", "Reset"},
		{"restart tutorial", "Do you want to play\nthe tutorial again?"},
		{"restart", "Restart"},
		{"retry", "Retry"},
		{"settingsTextKindle", "Music\nSound\nTutorial\nFacebook"},
		{"share data", "Share Data"},
		{"share feedback", "Great! Would you like to share\nyour feedback in the store?"},
		{"skills", "Skills"},
		{"special", "Special"},
		{"start here", "Start here"},
		{"store bottom unlock", "Unlocks are permanent and\nhelp you in every level!"},
		{"store top text", "Purchases are only saved\nin your current save slot!"},
		{"survival mode notif", "Finish the last level of the campaign\nto unlock the Survival Mode!"},
		{"unclaimed", "Unclaimed"},
		{"unlock", "Unlock"},
		{"unpause", "Resume"},
		{"upgrade available", "Upgrade available!"},
		{"upgrades", "Upgrades"},
		{"verify purchase failed", "Your purchase could not be verified.\nPlease try again."},
		{"verifying purchase", "Verifying purchase..."},
		{"visit webpage", "Visit Webpage"},
		{"yea", "Yes!"},
		{"you win", "You Win!"},
		{"slot1", "Slot 1"},
		{"slot2", "Slot 2"},
		{"slot3", "Slot 3"},
		// fixed scene texts (TranslateStaticText)
		{"quit question", "Do you really want to quit?"},
		{"save slots", "Save Slots"},
		{"delete slot confirm", "Delete this save slot?\nAll progress will be lost!"},
		{"settings", "Settings"},
		{"credits", "Credits"},
		{"legal", "Legal"},
		{"about", "About"},
		{"daily bonus", "Daily Bonus"},
		{"reward", "Reward"},
		{"coming soon", "More levels coming soon!"},
		{"paused", "Paused"},
		{"power up hint", "Choose your item bonuses!"},
		{"tap to continue", "Tap anywhere to continue"}
	};

	// Chinese texts (languages.cn), same keys
	private static readonly Dictionary<string, string> cn = new Dictionary<string, string>(){
		{"accept", "接受"},
		{"acorn", "橡果"},
		{"animal locked", "先在地图上找到这个动物才能解锁！"},
		{"animals", "动物"},
		{"back", "返回"},
		{"buy acorn", "购买橡果"},
		{"buy item question", "确定花费#price#橡果\n购买#amount##title#吗？"},
		{"buy reset", "购买重置"},
		{"buy", "购买"},
		{"cancel", "取消"},
		{"choose animals", "选择动物"},
		{"choose path", "选择一条路线！"},
		{"choose skills", "选择技能"},
		{"claim", "领取"},
		{"claimed", "已领取"},
		{"close", "关闭"},
		{"connect to store failed", "无法连接商店。\n请再试一次。"},
		{"contacting store", "正在连接商店"},
		{"continue here", "从这里继续"},
		{"continue tutorial", "教程还没有完成。\n要继续教程吗？"},
		{"continue", "继续"},
		{"credits and legal", "制作人员与法律信息"},
		{"delete slot", "删除\n这个存档？"},
		{"delete", "删除"},
		{"done", "完成"},
		{"items", "道具"},
		{"level", "等级"},
		{"new animal", "新动物！"},
		{"new game", "新游戏"},
		{"new highscore", "新纪录！"},
		{"new reward", "新奖励！"},
		{"new skill", "新技能！"},
		{"no", "不了"},
		{"not enough acorns", "你的橡果不够！"},
		{"not enough resets", "你没有升级重置了。\n去商店买一个吗？"},
		{"okay", "好的"},
		{"pieces of", "个"},
		{"quit", "退出"},
		{"reset upgrades question", "把这个升级重置为1级\n并返还树叶吗？"},
		{"reset upgrades", "重置升级"},
		{"reset", "重置"},
		{"restart tutorial", "要重新玩一遍教程吗？"},
		{"restart", "重新开始"},
		{"retry", "重试"},
		{"settingsTextKindle", "音乐\n音效\n教程\nFacebook"},
		{"share data", "共享数据"},
		{"share feedback", "太好了！愿意在商店里\n分享你的评价吗？"},
		{"skills", "技能"},
		{"special", "特殊能力"},
		{"start here", "从这里开始"},
		{"store bottom unlock", "解锁永久有效，\n每个关卡都能帮到你！"},
		{"store top text", "购买的东西只保存在\n当前的存档里！"},
		{"survival mode notif", "完成战役的最后一关\n即可解锁生存模式！"},
		{"unclaimed", "未领取"},
		{"unlock", "解锁"},
		{"unpause", "继续游戏"},
		{"upgrade available", "可以升级了！"},
		{"upgrades", "升级"},
		{"verify purchase failed", "无法验证你的购买。\n请再试一次。"},
		{"verifying purchase", "正在验证购买..."},
		{"visit webpage", "访问网站"},
		{"yea", "好的！"},
		{"you win", "你赢了！"},
		{"slot1", "存档 1"},
		{"slot2", "存档 2"},
		{"slot3", "存档 3"},
		// fixed scene texts (TranslateStaticText)
		{"quit question", "确定要退出吗？"},
		{"save slots", "游戏存档"},
		{"delete slot confirm", "确定删除这个存档吗？\n所有进度都会丢失！"},
		{"settings", "设置"},
		{"credits", "制作人员"},
		{"legal", "法律信息"},
		{"about", "关于"},
		{"daily bonus", "每日奖励"},
		{"reward", "奖励"},
		{"coming soon", "更多关卡即将推出！"},
		{"paused", "暂停"},
		{"power up hint", "选择要使用的道具奖励！"},
		{"tap to continue", "点击任意位置继续"}
	};

	// Ordinals for the shop's map unlock description ("first" is replaced): map unlocks go up to 4.
	private static readonly string[] ordinalsEn = {"first", "second", "third", "fourth"};
	/// <summary>
	/// GetOrdinal indexes whichever array matches the current language with n - 1 and checks n
	/// against that array's own length, so both arrays must keep the same order; a value past the
	/// end is built by the fallback instead.
	/// </summary>
	private static readonly string[] ordinalsCn = {"第一", "第二", "第三", "第四"};

	// English until SetLanguage picks another table (DataManager calls it only for a non-default language).
	private static languages current = languages.en;

	/// <summary>
	/// Every languages value other than cn gets the English table, so a language with no table of
	/// its own shows English text rather than failing.
	/// </summary>
	private static Dictionary<string, string> Table(languages language)
	{
		return language == languages.cn ? cn : en;
	}

	/// <summary>
	/// A missing key comes back as itself, so GetText("shop") with no such entry shows the word
	/// shop on screen instead of throwing. A null key is not covered, since Dictionary.TryGetValue
	/// throws ArgumentNullException for it.
	/// </summary>
	private static string Lookup(Dictionary<string, string> table, string key)
	{
		string text;
		return table.TryGetValue(key, out text) ? text : key;
	}

	/// <summary>
	/// Only stores the choice: meshes already written by TranslateStaticText, or by callers of
	/// GetText, keep their old text until they are set again.
	/// </summary>
	internal static void SetLanguage(languages language)
	{
		current = language;
	}

	/// <summary>
	/// The current language's text for key; a key the table lacks comes back unchanged.
	/// </summary>
	internal static string GetText(string key)
	{
		// Reads current on every call, so the result follows the latest SetLanguage. Placeholders
		// such as #price#, #amount# and #title# come back untouched for the caller to replace.
		// Their order differs by language (the Chinese buy question names the price first), so
		// they must be replaced by marker, not by position.
		return Lookup(Table(current), key);
	}

	/// <summary>
	/// "first", "second", ... (n from 1) in the current language.
	/// </summary>
	internal static string GetOrdinal(int n)
	{
		// Worked cases: n = 2 gives "second" or "第二"; n = 5 is past the four-entry arrays and
		// gives "5th" or "第5"; n = 0 or a negative n also takes the fallback, giving for example
		// "0th".
		string[] ordinals = current == languages.cn ? ordinalsCn : ordinalsEn;
		if (n >= 1 && n <= ordinals.Length){
			return ordinals[n - 1];
		}
		return current == languages.cn ? "第" + n : n + "th";
	}

	/// <summary>
	/// Sets the scene's fixed text meshes (the PrefabManager ones no code writes) in the given
	/// language. Fields of other scenes are null and are skipped.
	/// </summary>
	internal static void TranslateStaticText(languages language)
	{
		// Without a PrefabManager instance the method returns before choosing a table, so no mesh
		// changes.
		PrefabManager prefabs = PrefabManager.instance;
		if (prefabs == null){
			return;
		}
		// The table comes from the argument, not from current, so these meshes can end up in a
		// different language from GetText results when the two disagree.
		Dictionary<string, string> table = Table(language);
		// main menu
		SetText(prefabs.quitWindowText, table, "quit question");
		SetText(prefabs.saveSlotTitle, table, "save slots");
		SetText(prefabs.saveSlotConfirmText, table, "delete slot confirm");
		SetText(prefabs.settingsTitle, table, "settings");
		SetText(prefabs.creditsTitleCredits, table, "credits");
		SetText(prefabs.creditsTitleLegal, table, "legal");
		SetText(prefabs.creditsTitleAbout, table, "about");
		// map
		SetText(prefabs.dailyTitle, table, "daily bonus");
		// Both daily bonus titles share one key, so they always show the same text.
		SetText(prefabs.dailyClaimTitle, table, "daily bonus");
		SetText(prefabs.aRewardText, table, "reward");
		SetText(prefabs.comingSoonText, table, "coming soon");
		// level
		SetText(prefabs.pauseWindowTitle, table, "paused");
		SetText(prefabs.powerUpText1, table, "power up hint");
		SetText(prefabs.powerUpText2, table, "tap to continue");
	}

	private static void SetText(TextMesh textMesh, Dictionary<string, string> table, string key)
	{
		if (textMesh != null){
			// The whole text is replaced; a key missing from the table leaves the key itself on
			// the mesh.
			textMesh.text = Lookup(table, key);
		}
	}
}
