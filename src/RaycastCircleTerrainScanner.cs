/*
 * Each frame, reads the terrain around the player on a circle of Level radius, using physics
 * raycasts against the stayCubes layer mask. Downward rays at the next steps columns in the motion
 * direction fill structure, and each value is also pushed to the animator as terrain0, terrain1
 * and so on. Two forward searches, at 0.5 and 1.5 above the player, walk column by column to the
 * first obstacle. The nearer of those two distances becomes distance, which is passed to the
 * animator as a float.
 */
using UnityEngine;

/// <summary>
/// Class to construct a circle around a player and calculate distance for
/// the nearest circle divider, by asking the physics system.
/// </summary>
public class RaycastCircleTerrainScanner : CircleTerrainScanner {
    private void Update() {
        // Snaps the player's angle to the nearest column; with positionAngle 47 and angleStep 10,
        // round(4.7) = 5 gives 50, so the first ray lands at 60 when moving right or 40 when
        // moving left.
        float start = Mathf.Round(this.mc.positionAngle / Level.Instance.angleStep) * Level.Instance.angleStep;

        for (int i = 0; i < this.steps; i++) {
            // Step by one angle step in the motion direction.
            float ax =  start + (1 + i) * (this.mc.direction == MotionControl.Direction.Left
                ? -Level.Instance.angleStep
                : Level.Instance.angleStep);
            // The origin is maxheight above the player, so the hit distance of the downward ray
            // measures depth below that ceiling.
            Vector3 v0 = new Vector3(Mathf.Cos(ax * Mathf.Deg2Rad) * Level.Instance.radius,
                                     player.transform.position.y + maxheight,
                                     Mathf.Sin(ax * Mathf.Deg2Rad) * Level.Instance.radius);
            RaycastHit hit;
            // Cast vertical ray to get height of terrain.
            if (Physics.Raycast(v0, -Vector3.up, out hit, 100f, Level.Instance.stayCubes)) {
                float height = hit.distance;
                // The rounded depth is turned into a height; with maxheight 5 and a hit at 3.2,
                // round gives 3 and structure[i] is 2. Columns with no hit keep their previous
                // value.
                structure[i] = this.maxheight - Mathf.RoundToInt(height);
                Debug.DrawLine(v0, hit.point, Color.cyan);
                this.mc.animator.SetInteger("terrain" + i, structure[i]);
            }
        }
        // Get circle divider
        bool found = false;
        int columns = 0;

        // Casts along the chord from the column at ax to the next column at bx, adding one column
        // per pass until something is hit.
        while (!found) {
            float ax, bx;
            if (this.mc.direction == MotionControl.Direction.Left) {
                // Move by one unit left
                ax = this.mc.positionAngle - columns * Level.Instance.angleStep;
                bx = ax - Level.Instance.angleStep;
            } else {
                // Move by one unit right
                ax = this.mc.positionAngle + columns * Level.Instance.angleStep;
                bx = ax + Level.Instance.angleStep;
            }
            Vector3 v0 = new Vector3(Mathf.Cos(ax * Mathf.Deg2Rad) * Level.Instance.radius,
                                 player.transform.position.y + 0.5f,
                                 Mathf.Sin(ax * Mathf.Deg2Rad) * Level.Instance.radius);
            Vector3 v1 = new Vector3(Mathf.Cos(bx * Mathf.Deg2Rad) * Level.Instance.radius,
                                 player.transform.position.y + 0.5f,
                                 Mathf.Sin(bx * Mathf.Deg2Rad) * Level.Instance.radius);
            Vector3 d = v1 - v0;
            // raycast to find terrain obstacle in 1.1f forward.
            RaycastHit hit = new RaycastHit();
            if (Physics.Raycast(v0, d, out hit, 1.1f, Level.Instance.stayCubes)) {
                // Whole columns already passed plus the distance along this segment; a hit at 0.4
                // with columns at 2 gives 2.4.
                this.distanceLow = columns + hit.distance;
                Debug.DrawLine(v0, hit.point, Color.green);
                found = true;
            } else {
                // else continue.
                Debug.DrawLine(v0, v1, Color.green);
            }
            // Once more than circleSteps columns pass without a hit, the search ends with the
            // column count as its distance, so an empty ring cannot loop forever.
            if (columns > Level.Instance.circleSteps) {
                found = true;
                this.distanceLow = columns;
            }
            columns++;
        }

        found = false;
        columns = 0;
        // Same search, but one unit higher (1.5 above the player instead of 0.5), so obstacles at
        // either height are seen.
        while (!found) {
            float ax, bx;
            if (this.mc.direction == MotionControl.Direction.Left) {
                // Move by one unit left
                ax = this.mc.positionAngle - columns * Level.Instance.angleStep;
                bx = ax - Level.Instance.angleStep;
            } else {
                // Move by one unit right
                ax = this.mc.positionAngle + columns * Level.Instance.angleStep;
                bx = ax + Level.Instance.angleStep;
            }
            Vector3 v0 = new Vector3(Mathf.Cos(ax * Mathf.Deg2Rad) * Level.Instance.radius,
                                 player.transform.position.y + 1.5f,
                                 Mathf.Sin(ax * Mathf.Deg2Rad) * Level.Instance.radius);
            Vector3 v1 = new Vector3(Mathf.Cos(bx * Mathf.Deg2Rad) * Level.Instance.radius,
                                 player.transform.position.y + 1.5f,
                                 Mathf.Sin(bx * Mathf.Deg2Rad) * Level.Instance.radius);
            Vector3 d = v1 - v0;
            // raycast to find terrain obstacle in 1.1f forward.
            RaycastHit hit = new RaycastHit();
            if (Physics.Raycast(v0, d, out hit, 1.1f, Level.Instance.stayCubes)) {
                this.distanceHigh = columns + hit.distance;
                Debug.DrawLine(v0, hit.point, Color.green);
                found = true;
            } else {
                // else continue.
                Debug.DrawLine(v0, v1, Color.green);
            }
            if (columns > Level.Instance.circleSteps) {
                found = true;
                this.distanceHigh = columns;
            }
            columns++;
        }

        // The nearer obstacle wins; a low distance of 2.4 and a high distance of 5 give 2.4.
        distance = Mathf.Min(distanceLow, distanceHigh);
        this.mc.animator.SetFloat("distance", distance);
    }
}
