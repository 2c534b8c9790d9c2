// The host's part: the rest of the screen (shared/jobs.md §15) that the managers' screens leave:
// the tip location panel's toggle, the game text line (TextManager), the loading panel's bars and
// spinners, and the effect scripts on the battle's and the tower's objects that carry them.
using UnityEngine;
using UnityEngine.UI;

public partial class Scene
{
    partial void BuildScreen()
    {
        Bind(Make("locationButton", tips.locationPanel, typeof(Image)), tips.OpenCloseLocationn);
        tips.locationPanel.sizeDelta = new Vector2(300, 80);
        if (textManager.gameText == null) textManager.gameText = Make<Text>("gameText", textManager.transform);

        // The loading panel: two filling bars and two more spinners beside S1's SimpleLoading.
        Transform loading = gm.loadingPanel.transform;
        Make("loadingbar", loading, typeof(Image), typeof(loadingbar)).GetComponent<loadingbar>().speed = 0.5f;
        Make("loadingcolorful", loading, typeof(Image), typeof(loadingcolorful)).GetComponent<loadingcolorful>().speed = 1f;
        Make("rotatetotate", loading, typeof(Image), typeof(rotatetotate));
        Make("simplerotate", loading, typeof(Image), typeof(simplerotate)).GetComponent<simplerotate>().rotateSpeed = 5f;

        // Effects: the battle backdrop scrolls; a room's event particle plays the clip named after
        // its event when shown; one-shot bursts remove themselves once played; the clear
        // fireworks stop looping after 2.5 s.
        Make("backGroundScroll", bm.backGround.transform, typeof(Renderer), typeof(BackGroundMove)).GetComponent<BackGroundMove>().speed = 0.1f;
        foreach (BattleManager.RoomParticleStruct room in bm.particleArray)
        {
            room.particle.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController(new AnimationClip { name = room.type.ToString(), length = 1, loop = true });
            room.particle.AddComponent<StageEvent>().type = room.type;
        }
        foreach (GameObject burst in new[] { bm.healParticle, bm.explosionParticle, bm.levelUpParticle })
        {
            burst.AddComponent<ParticleSystem>();
            burst.AddComponent<CFX_AutoDestructShuriken>().clips = new AudioClip[0];
        }
        gm.fireWork.GetComponent<ParticleSystem>().loop = true;
        gm.fireWork.AddComponent<CFX_AutoStopLoopedEffect>();
        // Every button of the scene clicks (MapAudio's UI sound).
        foreach (Button button in root.GetComponentsInChildren<Button>(true)) button.onClick.AddListener(mapAudio.ButtonTouch);
    }
}
