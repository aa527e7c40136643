/*
 * Spends or adds tips on the profile's tip count and saves after each change; UseTip returns false
 * and changes nothing when none remain.
 */
using UnityEngine;
using UnityEngine.UI;

public class TipsControl : MonoBehaviour {

	public static bool UseTip() {
		if(Profile.profile.tipsNumber > 0) {
			Profile.profile.tipsNumber--;
			Profile.profile.Save();
			return true;
		}
		return false;
	}

	public static void BuyTips(int number) {
		Profile.profile.tipsNumber += number;
		Profile.profile.Save();
	}

	public void AddTips(int number) {
		BuyTips(number);
	}
}
