// The host's part: the tower screens. The tower list (GameManager.selectMap: tiles, info box,
// challenge button), the live map (GameManager.map with its AudioListener; the tower and floor
// prefabs UIControl builds a tower from, four Sections a floor with particles, smoke, explosion and
// battle animation), the clear banner, the section info panel and an event's flight effect.
using UnityEngine;
using UnityEngine.UI;

public partial class Scene
{
    partial void BuildTower()
    {
        // The screen is split into the map (top) and the UI (bottom), as GameManager.MapSizeChange has it.
        gm.mapPanel = Make("mapPanel", root.transform).transform;
        gm.uiPanel = Make("uiPanel", root.transform).transform;
        gm.map = Make("map", gm.mapPanel, typeof(AudioListener));
        gm.cam = Make<Camera>("mapCamera", gm.mapPanel);
        gm.cam.tag = "MainCamera";
        gm.mapCamera = gm.cam.transform;
        ui.tempTower = Make("tempTower", gm.map.transform, typeof(Image));
        ui.aimParent = Make("aimParent", gm.map.transform).transform;
        ui.towerPrefab = Prefab<Image>("towerPrefab").gameObject;
        ui.floorPrefab = FloorPrefab();

        gm.fireWork = Make("fireWork", gm.mapPanel, typeof(ParticleSystem));
        gm.mapClear = Make("mapClear", gm.mapPanel, typeof(Image), typeof(ClearControll), typeof(Animator));
        gm.mapClear.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController(new AnimationClip
            { name = "CloseClear", length = 0.5f, events = new[] { new AnimationEvent { time = 0.5f, functionName = "Close" } } });
        Bind(gm.mapClear, gm.CloseMapClear);
        gm.clearId = Make<Text>("clearId", gm.mapClear.transform);
        gm.fireWork.SetActive(false);
        gm.mapClear.SetActive(false);

        SectionInfoPanel info = gm.sectionInfoPanel = Make<SectionInfoPanel>("sectionInfoPanel", gm.mapPanel);
        info.panel = Make("panel", info.transform, typeof(GridLayoutGroup));
        SectionInfo row = Prefab<SectionInfo>("element");
        row.playerImg = Make<Image>("playerImg", row.transform);
        row.userId = Make<Text>("userId", row.transform);
        info.element = row.gameObject;
        info.gameObject.SetActive(false);

        MapEffect effect = Prefab<MapEffect>("attackEffect");
        effect.curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(2, 1));
        gm.attackEffect = effect.gameObject;

        // The tower list: tiles map0..map5 (shown for the server's towers), the info box.
        SelectMap select = gm.selectMap = Make<SelectMap>("selectMap", gm.uiPanel);
        select.map = new MapLump[6];
        for (int i = 0; i < select.map.Length; i++)
        {
            select.map[i] = Make("map" + i, select.transform, typeof(Image), typeof(Button), typeof(MapLump)).GetComponent<MapLump>();
            select.map[i].gameObject.SetActive(false);
        }
        select.mapInfo = Make("mapInfo", select.transform, typeof(Image));
        select.text = Make<Text>("text", select.mapInfo.transform);
        select.challengeButton = Bind(Make("challengeButton", select.mapInfo.transform, typeof(Image)), gm.MapSelectComplete).gameObject;
        select.mapInfo.SetActive(false);
        Bind(Make("closeSelectMap", select.transform, typeof(Image)), gm.CloseSelectMap);
        select.gameObject.SetActive(false);
    }

    /// <summary>A floor: four Sections, each with an Image, a particle a lasting event (FIRE,
    /// FROZEN, DARKNESS), the smoke prefab, an explosion and its sound, and the battle Animator.</summary>
    GameObject FloorPrefab()
    {
        Floor floor = Prefab<Floor>("floorPrefab");
        GameObject smoke = Make("smoke", prefabs.transform, typeof(ParticleSystem), typeof(DestroyByTime));
        smoke.GetComponent<DestroyByTime>().time = 1;
        RuntimeAnimatorController battle = new RuntimeAnimatorController(
            new AnimationClip { name = "BattleStart", length = 0.5f, loop = true }, new AnimationClip { name = "BattleEnd", length = 0.5f });
        GameManager.eventType[] lasting = { GameManager.eventType.FIRE, GameManager.eventType.FROZEN, GameManager.eventType.DARKNESS };
        floor.sections = new Section[4];
        for (int j = 0; j < 4; j++)
        {
            Section s = floor.sections[j] = Make<Section>("section" + (j + 1), floor.transform);
            s.gameObject.AddComponent<Image>();
            s.transform.localPosition = new Vector3(100 * j, 0, 0);
            s.smoke = smoke;
            s.particle = new Section.SectionParticle[lasting.Length];
            for (int k = 0; k < lasting.Length; k++)
            {
                s.particle[k] = new Section.SectionParticle { type = lasting[k], obj = Make(lasting[k] + "Particle", s.transform, typeof(ParticleSystem)) };
                s.particle[k].obj.SetActive(false);
            }
            s.explosion = Make("explosion", s.transform, typeof(ParticleSystem));
            s.explosionSound = s.gameObject.AddComponent<AudioSource>();
            s.battle = Make<Animator>("battle", s.transform);
            s.battle.runtimeAnimatorController = battle;
        }
        return floor.gameObject;
    }
}
