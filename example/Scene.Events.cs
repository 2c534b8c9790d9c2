// The host's part: tower events (shared/jobs.md §13). Everything the events read is built with its
// area: the event's flight (GameManager.attackEffect, a MapEffect with its curve) and each Section's
// particles, smoke, explosion, explosion sound and battle Animator with the tower (Scene.Tower.cs);
// the explosion and heal effects that land on fighters (BattleManager.explosionParticle,
// healParticle) with the battle (Scene.Battle.cs). Nothing is left to add here.
public partial class Scene
{
    partial void BuildEvents()
    {
    }
}
