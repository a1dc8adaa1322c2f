using System;
using UnityEngine;

/// <summary>
/// A game page: the shared particles, a random cheer, and the scene lock that keeps a level the
/// player has not reached behind the purchase popup.
/// </summary>
public class GamePageManager : BasePageManager
{
    [Header("Particles")]
    public ParticleSystem levelfinishParticle;
    public ParticleSystem quanpingParticle;
    public ParticleSystem quanpingsmallParticle;
    public ParticleSystem togetherParticle;

    /// <summary>The cheers PlayRandomSoundImmediately picks from.</summary>
    public string[] randomSounds = { "Vo/good", "Vo/great", "Vo/wonderful" };

    public void PlayRandomSoundImmediately()
    {
        AudioManager.Instance.PlaySoundEffect(randomSounds[UnityEngine.Random.Range(0, randomSounds.Length)]);
    }

    /// <summary>
    /// Runs onOpen for a level the player has reached ("Level3" is level 3); any other stays
    /// locked and shows the purchase popup.
    /// </summary>
    public void ShowSceneLock(string sceneName, Action onOpen)
    {
        int level = int.Parse(sceneName.Substring("Level".Length));
        if (level <= UnlockManager.instance.GetUnlockMapLevel())
        {
            onOpen();
        }
        else
        {
            BasePopUp.Show<IapPopUp>("IapPopUp").shopType = IapPopUp.IapShopType.Full_Level;
        }
    }
}
