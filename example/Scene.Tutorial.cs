// The host's part: the tutorial's overlay (shared/jobs.md §14): a Canvas on the Tutorial object, the
// dim layer, the explanation box with its next button, the finger and the coin example; the
// highlight targets are the areas' own objects.
using UnityEngine;
using UnityEngine.UI;

public partial class Scene
{
    partial void BuildTutorial()
    {
        Transform t = tutorial.transform;
        if (tutorial.GetComponent<Canvas>() == null) tutorial.gameObject.AddComponent<Canvas>();
        tutorial.bg = Make<Image>("bg", t);
        tutorial.bg.color = new Color(0, 0, 0, 0);
        TutorialBox box = tutorial.box = Make<TutorialBox>("box", t);
        box.gameObject.AddComponent<Image>();
        box.GetComponent<RectTransform>().sizeDelta = new Vector2(900, 300);
        box.desc = Make<Text>("desc", box.transform);
        box.btn = Make<TutorialButton>("btn", box.transform);
        box.btn.gameObject.AddComponent<Image>();
        Bind(box.btn, box.btn.TouchButton);
        box.gameObject.SetActive(false);
        tutorial.finger = Make("finger", t, typeof(Image));
        tutorial.finger.SetActive(false);

        // Highlight targets in the battle screen (the battle area's): the forfeit and map-split
        // strip, the coin-bet machine with its pull and bet buttons, both sides' coins; the coin
        // example explains what a bet of 1-4 coins draws.
        tutorial.interfaceObj = battleInterface;
        tutorial.gotchaOb = gotchaMachine;
        tutorial.click = gotchaClick.GetComponent<Button>();
        tutorial.right = gotchaRight.GetComponent<Button>();
        tutorial.coinTuto = coinPanel;
        tutorial.coinExample = Make("coinExample", t, typeof(Image));
        Make<Text>("coinExampleText", tutorial.coinExample.transform).text = "1 코인: 초록 구슬 (필살기 20%)\n2 코인: 파란 구슬 (40%)\n3 코인: 보라 구슬 (60%)\n4 코인: 금색 구슬 (80%)";
        tutorial.coinExample.SetActive(false);
        (tutorial.left = MakeButton("left", t, null)).gameObject.SetActive(false); // named, never used
        t.SetAsLastSibling();
    }
}
