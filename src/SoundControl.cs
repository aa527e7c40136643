/*
 * Keeps the sound button sprite, its label and a volume scrollbar in step with the profile's mute
 * flag and last volume. Awake shows the saved state. ToggleSound flips muting and sets
 * AudioListener.volume to zero or back to the remembered level. ChangeVolume applies the scrollbar
 * and toggles muting when the volume reaches zero or rises from zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundControl : MonoBehaviour {
    public Sprite soundOn;
    public Sprite soundOff;
    public Button soundButton;
    public Text soundButtonText;
	public Scrollbar scrollbar;

	void Awake() {
		Text btext = soundButtonText.GetComponent<Text>();
		if(Profile.profile.isSoundOff) {
			soundButton.image.sprite = soundOff;
			btext.text = "OFF";
			btext.color = Color.yellow;
			scrollbar.value = 0.0f;
		} else {
			soundButton.image.sprite = soundOn;
			btext.text = "ON";
			btext.color = Color.black;
			scrollbar.value = Profile.profile.musicLastVolume;
		}
	}

	public void ToggleSound()
    {
        Text btext = soundButtonText.GetComponent<Text>();
		if(Profile.profile.isSoundOff) {
			Profile.profile.isSoundOff = false;
            soundButton.image.sprite = soundOn;
            btext.text = "ON";
            btext.color = Color.black;
			AudioListener.volume = Profile.profile.musicLastVolume;
			scrollbar.value = Profile.profile.musicLastVolume;
			Profile.profile.musicPositive.Play();
		} else {
			Profile.profile.isSoundOff = true;
            soundButton.image.sprite = soundOff;
            btext.text = "OFF";
            btext.color = Color.yellow;
			// Only a volume above zero is remembered, so unmuting never restores silence.
			if(scrollbar.value > 0.0f)
				Profile.profile.musicLastVolume = scrollbar.value;
			AudioListener.volume = 0.0f;
			Profile.profile.musicPositive.Stop();
		}
    }

	public void ChangeVolume() {
		AudioListener.volume = scrollbar.value;
		if(scrollbar.value > 0.0f)
			Profile.profile.musicLastVolume = scrollbar.value;
		// Muting on zero needs the music to be playing; raising the bar while muted unmutes
		// instead.
		if(scrollbar.value == 0.0f && Profile.profile.musicPositive != null && Profile.profile.musicPositive.isPlaying) ToggleSound();
		else if(Profile.profile.isSoundOff && scrollbar.value > 0.0f) ToggleSound();
	}
}
