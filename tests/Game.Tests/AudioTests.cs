using UnityEngine;
using Xunit;

// Audio (AudioManager, AudioObject): volumes kept in PlayerPrefs, music and sound clips, button click sounds.
public class AudioTests
{
    public AudioTests() { TestEnv.Reset(); Fresh(); }

    // The statics as a new process has them.
    static void Fresh()
    {
        AudioManager.SEVolume = AudioManager.BGMVolume = 1f;
        AudioManager.BGMCLIP = string.Empty;
    }

    // The scene's AudioManager object with its clips.
    static AudioManager Manager()
    {
        GameObject go = new GameObject("AudioManager");
        go.SetActive(false);
        AudioManager am = go.AddComponent<AudioManager>();
        am.members = new[] { Clip("theme"), Clip("battle"), Clip("click") };
        go.SetActive(true);
        return am;
    }

    static AudioClip Clip(string name) { return new AudioClip { name = name, length = 5f }; }

    // Volumes set in one run are read back on the next start, and the music and sounds play at them.
    [Fact]
    public void VolumesAreSavedAndUsedOnTheNextStart()
    {
        Manager();
        AudioManager.SetSEVolume(0.25f);
        AudioManager.SetBGMVolume(0.5f);
        Host.Reset();
        Fresh();
        AudioManager am = Manager();
        AudioManager.ChangeBGM("theme");
        Host.Step();
        Assert.Equal(0.5f, am.bgm.volume);
        Assert.True(am.bgm.isPlaying && am.bgm.loop);
        AudioManager.SetBGMVolume(0.1f);
        Assert.Equal(0.1f, am.bgm.volume);
        AudioManager.CreateAndPlay("click");
        Assert.Equal(0.25f, am.aus.volume);
        Assert.True(am.aus.isPlaying);

        // An object made to play one sound goes once the sound is over.
        AudioObject.CreateAndPlay("click");
        Assert.NotNull(GameObject.Find("click"));
        Host.RunFor(5.1f);
        Assert.Null(GameObject.Find("click"));
    }

    // A new track fades the playing one out for about a second before it starts; an empty name stops the music,
    // and the same track can then start again. The scene loaded again leaves the first manager playing.
    [Fact]
    public void ChangingMusicFadesOutThenSwitches()
    {
        AudioManager am = Manager();
        Manager();
        AudioManager.ChangeBGM("theme");
        AudioManager.ChangeBGM("battle");
        Host.RunFor(0.5f);
        Assert.Equal("theme", am.bgm.clip.name);
        Assert.True(am.bgm.volume < 0.7f);
        Host.RunFor(0.7f);
        Assert.Equal("battle", am.bgm.clip.name);
        Assert.Equal(1f, am.bgm.volume);
        AudioManager.ChangeBGM("");
        Host.RunFor(1.2f);
        Assert.False(am.bgm.isPlaying);
        AudioManager.ChangeBGM("battle");
        Host.RunFor(1.2f);
        Assert.True(am.bgm.isPlaying);
    }

    // A click on a button with an OnClick AudioObject plays its sound, unless the button is disabled.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ButtonClickPlaysItsSound(bool buttonEnabled)
    {
        AudioManager am = Manager();
        GameObject cam = new GameObject("Camera");
        cam.AddComponent<Camera>();
        cam.AddComponent<UICamera>();
        GameObject button = new GameObject("Button");
        button.transform.position = new Vector3(0, 0, 5);
        button.AddComponent<BoxCollider>();
        button.AddComponent<UIButton>().enabled = buttonEnabled;
        AudioObject sound = button.AddComponent<AudioObject>();
        sound.trigger = AudioObject.Trigger.OnClick;
        sound.clipName = "click";
        Host.SetMousePosition(new Vector3(480, 320, 0));
        Host.Step();
        Host.SetMouseButton(0, true);
        Host.Step();
        Host.SetMouseButton(0, false);
        Host.Step();
        Assert.Equal(buttonEnabled, am.aus.isPlaying);
    }
}
