/*
 * Freezes the falling terrain. It makes moving pieces transparent, rescans the terrain, sets
 * terrain speed to 0 and disables LifeControl. The countdown, whose length is the bonus's buy
 * increment, then calls end to restore speed and LifeControl.
 */
using UnityEngine;

namespace Bonusator
{
    public class TimeFreezeHandler : BonusHandler
    {
        public TerrainGenerator terrain;
        public GuiCountdown countdown;
        public LifeControl lifeControl;

        void Start()
        {
            countdown = FindObjectOfType<GuiCountdown>();
            lifeControl = FindObjectOfType<LifeControl>();
            terrain = FindObjectOfType<TerrainGenerator>();
        }

        public override void action(Bonus info, bool consume = true)
        {
            this.info = info;
            this.setCubesVisibility();
            TimeScaler.setTerrainSpeed(0f);
            countdown.startCountdown(info.getBuyIncrement(), "TIME FREEZED", end);
            lifeControl.enabled = false;
            if (consume)
                this.consume(info.getBuyIncrement());
        }

        private void setCubesVisibility()
        {
            for (int i = 0; i < terrain.handlers.Count; i++)
            {
                // Skips empty slots and pieces that already stay, so only moving pieces change
                // material.
                if (terrain.handlers[i] != null && !terrain.handlers[i].stay)
                {
                    terrain.handlers[i].setMaterial(SceneSet.Instance.actualScene.getTransparentMaterial());
                }
            }
            terrain.ScanTerrain();
        }

        public void end()
        {
            TimeScaler.setTerrainSpeed(1f);
            lifeControl.enabled = true;
        }
    }
}
