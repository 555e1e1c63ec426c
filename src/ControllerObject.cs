/*
 * Drives a walking, talking character in a scene. MoveTo asks the scene map for a grid path and
 * reshapes it into world points. Movement, run from each SceneObjectUpdate, then interpolates
 * along that path by elapsed time and picks one of eight walk clips. When no path is held, the
 * character shows the idle clip for its DirectionTurn facing, and speech calls swap it to the
 * matching S_ clips. FindZoom scales both the sprite and its walking speed from the scene's zoom
 * markers, by the character's bottom y. SceneObjectInitialize must run first, because it fetches
 * the Animator and renderer that most other methods dereference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Base.Scene.Delineation;

public class ControllerObject : SceneObject
{
    #region public vars

    public string skinName;
    /// <summary>
    /// Current facing, set by Direction and read by the idle and speech methods. Walking does not
    /// change it, because Movement uses a local variable of the same name. After Stop, the idle
    /// clip faces whichever way Direction last chose.
    /// </summary>
    public DirectionTurn direction;

    public GameObject thisModel;

    Animator animationController;

    public SceneObjectActions defaultActions;

    /// <summary>
    /// The member names double as animator state names: speachLipsing builds names such as "S_F2"
    /// from direction's ToString.
    /// </summary>
    public enum DirectionTurn : int
    {
        F,
        B,
        FL,
        FR,
        BR,
        BL
    }

    #endregion //public vars

    #region private vars

    /// <summary>
    /// Base walking speed. FindSpeedAtPoint scales it by zoom, and SceneObjectInitialize raises it
    /// to 4.15 for an object named "vasly".
    /// </summary>
    float speed = 4.00f;

    /// <summary>
    /// Grid path of the current walk, with a world finalPoint on each point set by MoveTo. Null
    /// means not moving, which is what IsMoving reports.
    /// </summary>
    private List<SceneMap.PathPoint> path;
    [HideInInspector, SerializeField]
    public Renderer renderer;

    /// <summary>
    /// Length and start time of the clip last started by PlayAnimation(int); Update zeroes
    /// animLength once that length has passed.
    /// </summary>
    float animLength;
    float countStart;
    /// <summary>
    /// Speech clip count gathered in SceneObjectInitialize; it sets the exclusive upper bound of
    /// the random clip number in speachLipsing.
    /// </summary>
    int countSF;

    /// <summary>
    /// Time at which speachLipsing may switch clip again: the moment it chose a clip plus that
    /// clip's length.
    /// </summary>
    float currTime;
    /// <summary>
    /// Set by MoveTo; Movement uses them to turn elapsed time into a position along path.
    /// </summary>
    float startMoveTime;
    float totalMoveTime;
    /// <summary>
    /// Grid cell the character occupies. MoveTo pathfinds from it, and Movement moves it to the
    /// nearer end of the current segment. When it is null, MoveTo first resnaps it through
    /// SetupControllerPosition.
    /// </summary>
    SceneMap.PathPoint controllerPosition;

    #endregion //private vars

    #region overridden methods
    public Renderer GetRenderer()
    {
        return renderer;
    }
    /// <summary>
    /// Maps a positive string hash to a facing; for example, the hash of "FL" selects
    /// DirectionTurn.FL. An unmatched value keeps the current facing, but the idle clip is replayed
    /// either way.
    /// </summary>
    public void Direction(int directionIn)
    {
        if (directionIn == Utils.GetHashPositive("F"))
        {
            direction = DirectionTurn.F;
        }
        if (directionIn == Utils.GetHashPositive("B"))
        {
            direction = DirectionTurn.B;
        }
        if (directionIn == Utils.GetHashPositive("FL"))
        {
            direction = DirectionTurn.FL;
        }
        if (directionIn == Utils.GetHashPositive("FR"))
        {
            direction = DirectionTurn.FR;
        }
        if (directionIn == Utils.GetHashPositive("BR"))
        {
            direction = DirectionTurn.BR;
        }
        if (directionIn == Utils.GetHashPositive("BL"))
        {
            direction = DirectionTurn.BL;
        }

        SetNormalAnimation();
    }

    public void SetNormalAnimation()
    {
        // Leaves any animator playback mode before switching to the idle state for the facing.
        animationController.StopPlayback();

        if (direction == DirectionTurn.F)
        {
            PlayAnimation(AnimationBase.F);
        }
        if (direction == DirectionTurn.B)
        {
            PlayAnimation(AnimationBase.B);
        }
        if (direction == DirectionTurn.FL)
        {
            PlayAnimation(AnimationBase.FL);
        }
        if (direction == DirectionTurn.FR)
        {
            PlayAnimation(AnimationBase.FR);
        }
        if (direction == DirectionTurn.BR)
        {
            PlayAnimation(AnimationBase.BR);
        }
        if (direction == DirectionTurn.BL)
        {
            PlayAnimation(AnimationBase.BL);
        }
    }

    /// <summary>
    /// Places the model child at a fixed local x and y for each listed skin, keeping its z; any
    /// other skin name leaves the position as it is.
    /// </summary>
    public void changePos()
    {

        float x, y;
        switch (skinName)
        {
            case "VaslyNormal":
                x = 0.032f;
                y = 1.32f;
                break;
            
            case "VaslyArmyTwo":
                x = -0.104f;
                y = 1.195f;
                break;

            case "VaslyArmy":
                x = -0.015f;
                y = 1.195f;
                break;

            case "VaslyInvisible":
                x = -0.100f;
                y = 1.219f;
                break;

            default:
                x = thisModel.transform.localPosition.x;
                y = thisModel.transform.localPosition.y;
                break;
        }

        thisModel.transform.localPosition = new Vector3(x, y, thisModel.transform.localPosition.z);
    }

    /// <summary>
    /// True when base layer 0 is in the idle state named after the current facing; false when there
    /// is no Animator.
    /// </summary>
    public bool IsNormalAnimation()
    {
        if (!animationController)
        {
            return false;
        }

        if (direction == DirectionTurn.F)
        {
            return animationController.GetCurrentAnimatorStateInfo(0).IsName("F");
        }
        if (direction == DirectionTurn.B)
        {
            return animationController.GetCurrentAnimatorStateInfo(0).IsName("B");
        }
        if (direction == DirectionTurn.FL)
        {
            return animationController.GetCurrentAnimatorStateInfo(0).IsName("FL");
        }
        if (direction == DirectionTurn.FR)
        {
            return animationController.GetCurrentAnimatorStateInfo(0).IsName("FR");
        }
        if (direction == DirectionTurn.BR)
        {
            return animationController.GetCurrentAnimatorStateInfo(0).IsName("BR");
        }
        if (direction == DirectionTurn.BL)
        {
            return animationController.GetCurrentAnimatorStateInfo(0).IsName("BL");
        }

        return false;
    }
    /// <summary>
    /// Only four facings have a state checked here, so BR and BL always give false.
    /// </summary>
    public bool IsSpeakNotNormal()
    {
        if (!animationController)
        {
            return false;
        }

        if (direction == DirectionTurn.F)
        {
            return animationController.GetCurrentAnimatorStateInfo(0).IsName("S_F");
        }
        if (direction == DirectionTurn.B)
        {
            return animationController.GetCurrentAnimatorStateInfo(0).IsName("S_B");
        }
        if (direction == DirectionTurn.FL)
        {
            return animationController.GetCurrentAnimatorStateInfo(0).IsName("S_FL");
        }
        if (direction == DirectionTurn.FR)
        {
            return animationController.GetCurrentAnimatorStateInfo(0).IsName("S_FR");
        }
        return false;
    }
    public void Speak()
    {
      
            if (direction == DirectionTurn.F)
            {
                PlayAnimation(AnimationBase.S_F);
            }
            if (direction == DirectionTurn.B)
            {
                PlayAnimation(AnimationBase.S_B);
            }
            if (direction == DirectionTurn.FL)
            {
                PlayAnimation(AnimationBase.S_FL);
            }
            if (direction == DirectionTurn.FR)
            {
                PlayAnimation(AnimationBase.S_FR);
            }
            if (direction == DirectionTurn.BR)
            {
                PlayAnimation(AnimationBase.S_BR);
            }
            if (direction == DirectionTurn.BL)
            {
                PlayAnimation(AnimationBase.S_BL);
            }
      
    }
    /// <summary>
    /// Same idle switch as SetNormalAnimation, but without the StopPlayback call.
    /// </summary>
    public void SpeakStop()
    {
        if (direction == DirectionTurn.F)
        {
            PlayAnimation(AnimationBase.F);
        }
        if (direction == DirectionTurn.B)
        {
            PlayAnimation(AnimationBase.B);
        }
        if (direction == DirectionTurn.FL)
        {
            PlayAnimation(AnimationBase.FL);
        }
        if (direction == DirectionTurn.FR)
        {
            PlayAnimation(AnimationBase.FR);
        }
        if (direction == DirectionTurn.BR)
        {
            PlayAnimation(AnimationBase.BR);
        }
        if (direction == DirectionTurn.BL)
        {
            PlayAnimation(AnimationBase.BL);
        }

    }

    /// <summary>
    /// Order matters here. Base initialization runs first, then the actions list is loaded from
    /// "Texts/&lt;object name&gt;Controller" and its "default" set is applied. Next come the
    /// renderer and Animator, which the clip count, SetNormalAnimation and almost every later call
    /// dereference. Finally the character is snapped to a valid grid cell and scaled for its
    /// height.
    /// </summary>
    public override void SceneObjectInitialize()
    {
        base.SceneObjectInitialize();

        if (name == "vasly")
        {
            speed = 4.15f;
        }
        #region Actions initialization 
        defaultActions = new SceneObjectActions();

        Delineation delineation = new Delineation();
        delineation.LoadList("Texts/" + this.gameObject.name + "Controller");
        delineation.SetDefault(defaultActions, "default");

        #endregion //Actions initialization 
        if (thisModel == null)
        {
            Debug.LogErrorFormat("Object reference not set {0} the object {1}", "thisModel", name);
        }

        renderer = thisModel.GetComponent<Renderer>();
        animationController = thisModel.GetComponent<Animator>();

        if (renderer == null)
        {
            Debug.LogErrorFormat("Not available component {0} the object {1}", "Renderer", name);
        }
        if (animationController == null)
        {
            Debug.LogErrorFormat("Not available component {0} the object {1}", "Animator", name);
        }

        controllerPosition = null;



        // Counts clips whose names contain "S_F", but not the S_FL and S_FR ones. The plain clip is
        // included in the count, which speachLipsing relies on.
        foreach (AnimationClip clip in animationController.runtimeAnimatorController.animationClips)
            {
                if (clip.name.IndexOf("S_F") >= 0 && clip.name.IndexOf("S_FL") < 0 && clip.name.IndexOf("S_FR") < 0) { countSF++; }
                
            }
        SetNormalAnimation();
        SetupControllerPosition();
        Zoom();

        }

    /// <summary>
    /// Picks talking clips from a level value spec. Above 0.2 it plays a random numbered clip,
    /// below 0.01 it plays the plain speech clip, and in between nothing changes. Each chosen clip
    /// is held until its length has passed, tracked in currTime. For facing F and countSF 3,
    /// Random.Range's exclusive upper bound yields n of 1 or 2, so "S_F1" or "S_F2".
    /// </summary>
    public void speachLipsing(float spec)
    {
        int n;
       
        if ((spec > 0.2 ) )
        {
            if(Main.instance.TimeSinceAppStart()> currTime)
        {
            
                n = UnityEngine.Random.Range(1, countSF);
                
                // Skipping a clip that is already running avoids restarting it from its first
                // frame.
                if (isName("S_" + direction + n)) return;

                currTime = PlayAnimation("S_" + direction + n);
                currTime += Main.instance.TimeSinceAppStart();
            }
        }

        if ((spec <0.01) )
        {
            if (Main.instance.TimeSinceAppStart() > currTime)
            {
                // PlayAnimation returns 0 when no clip has that name, so currTime becomes the
                // current time and the next call tries again.
                currTime = PlayAnimation("S_" + direction);
                currTime += Main.instance.TimeSinceAppStart();
            }
        }
    }

    /// <summary>
    /// Chooses among eight walk clips by scoring each compass vector against the move vector with
    /// DotProduct2 and keeping the highest score. Index 0 (north) is the starting pick and the loop
    /// visits 7 down to 1. A pick is replaced only by a strictly higher score, so a tie keeps the
    /// one found first.
    /// </summary>
    private void animationDirection(Vector2 a_moveVector)
    {
        Vector2[] directions = new Vector2[] {
            new Vector2(0, 1), new Vector2(-0.7f, 0.7f), new Vector2(0.7f, 0.7f),
            new Vector2(0, -1), new Vector2(-0.7f, -0.7f), new Vector2(0.7f, -0.7f),
            new Vector2(-1, 0), new Vector2(1, 0)};

        AnimationBase[] animations = new AnimationBase[] {
            AnimationBase.W_N, AnimationBase.W_NW, AnimationBase.W_NE,
            AnimationBase.W_S, AnimationBase.W_SW, AnimationBase.W_SE,
            AnimationBase.W_W, AnimationBase.W_E};

        AnimationBase anim = animations[0];
        Vector2 dir = directions[0];

        for (int i = 7; i > 0; i--)
        {
            if (a_moveVector.DotProduct2(directions[i]) > a_moveVector.DotProduct2(dir))
            {
                anim = animations[i];
                dir = directions[i];
            } 
        }
        PlayAnimation(anim);
    }

    /// <summary>
    /// Bottom edge of the renderer bounds at their horizontal centre; for example, centre y 2 and
    /// height 3 give y 0.5. transform.position only seeds the vector, and both of its fields are
    /// overwritten.
    /// </summary>
    public override Vector2 GetBottomPos()
    {
        Vector2 pos = transform.position;

        pos.x = renderer.bounds.center.x;
        pos.y = renderer.bounds.center.y;

        Vector2 size = renderer.bounds.size;
        pos.y -= size.y / 2;

        return pos;
    }

    /// <summary>
    /// The coefficient follows zoom, so at zoom 100 it is 1: "petka" then gets -0.05, "anka" gets
    /// -0.025, and any other object gets no bias.
    /// </summary>
    public override float GetZOrderBias()
    {
        float coef = 0.01f * FindZoom(GetBottomPos().y);
        switch (gameObject.name)
        {
            case "petka":
                return -0.05f * coef;

            case "anka":
                return -0.025f * coef;

            default:
                return 0.0f;
        }
    }

    /// <summary>
    /// Walking speed at a point. Zoom 100 with speed 4 gives 100 * 0.01 * 4 * 0.5 = 2, and zoom 50
    /// gives 1, so smaller zoom means slower walking.
    /// </summary>
    private float FindSpeedAtPoint(Vector2 pt)
    {
        return FindZoom(pt.y) * 0.01f * speed * 0.5f;
    }

    /// <summary>
    /// Places the character for the current time. It walks the segments, each taking its length
    /// divided by the mean of its two end speeds, until the remaining time falls inside one
    /// segment, and then interpolates within that segment.
    /// </summary>
    private void Movement()
    {
        if (path == null || path.Count <= 1)
        {
            return;
        }

        // param is first the fraction of the whole walk, so the end can be detected. Multiplying
        // it back by totalMoveTime restores the elapsed time that the segment loop subtracts from.
        float time = Main.instance.TimeSinceAppStart() - startMoveTime;
        float param = time / totalMoveTime;
        if (param > 1.0f)
        {
            // Past the end: snap to the last point, then Stop, which clears path and restores the
            // idle clip.
            base.SetPos(path[path.Count - 1].finalPoint);
            Stop();

            return;
        }

        param *= totalMoveTime;

        // Fallbacks for when no segment absorbs the time: the last point and the last segment's
        // direction. In that case index + 1 equals Count, so the easing block below is skipped.
        int index = path.Count - 1;
        Vector2 pos = path[path.Count - 1].finalPoint;
        Vector2 direction = path[path.Count - 1].finalPoint - path[path.Count - 2].finalPoint;
        direction.Normalize();

        float LerpValue = 0;

        for (int i = 0; i + 1 < path.Count; ++i)
        {
            float speed = (FindSpeedAtPoint(path[i + 1].finalPoint) + FindSpeedAtPoint(path[i].finalPoint)) * 0.5f;
            float len = (path[i + 1].finalPoint - path[i].finalPoint).magnitude;

            // A zero-length segment takes no time and is passed over.
            if (len < Mathf.Epsilon)
            {
                continue;
            }

            float segTime = len / speed;
            if (param <= segTime)
            {
                LerpValue = param / segTime;
                pos = Utils.Lerp(path[i].finalPoint, path[i + 1].finalPoint, LerpValue);
                index = i;
                controllerPosition = path[index];
                if (LerpValue >= 0.5f)
                {
                    controllerPosition = path[index + 1];
                }
                direction = path[index].directionToNextControlPoint;
                break;
            }

            param -= segTime;
        }

        // Eases within the segment so the pace follows the changing speed. Accelerating, with
        // speed1 1, speed2 2 and LerpValue 0.5, gives 0.5 * Lerp(0.5, 1, 0.5) = 0.375, which lags
        // behind. Decelerating, with speed1 2 and speed2 1, gives 1 - 0.5 * Lerp(1, 0.5, 0.5) =
        // 0.625, which runs ahead. Both formulas keep 0 and 1 at the segment ends.
        if (index + 1 < path.Count)
        {
            float speed1 = FindSpeedAtPoint(path[index].finalPoint);
            float speed2 = FindSpeedAtPoint(path[index + 1].finalPoint);

            float newLerpValue = LerpValue;
            if (speed1 <= speed2)
            {
                newLerpValue *= Utils.Lerp(speed1 / speed2, 1, LerpValue);
            }
            else
            {
                newLerpValue = 1 - (1 - newLerpValue) * Utils.Lerp(1, speed2 / speed1, LerpValue);
            }

            pos = Utils.Lerp(path[index].finalPoint, path[index + 1].finalPoint, newLerpValue);
            controllerPosition = path[index];

            if (LerpValue > 0.5f)
            {
                controllerPosition = path[index + 1];
            }

            direction = path[index].directionToNextControlPoint;
        }

        base.SetPos(pos);
        // Only the walk clip follows the segment direction; the facing field stays as it was.
        animationDirection(direction);
    }

    /// <summary>
    /// Teleports the character. After the base move it is snapped to a valid grid cell, any walk is
    /// cancelled, and the scale is refreshed.
    /// </summary>
    public override void SetPos(Vector2 newPos)
    {
        base.SetPos(newPos);

        SetupControllerPosition();
        Zoom();
    }

    /// <summary>
    /// Cancels any walk and converts the local position to a grid cell. If ValidatePosition accepts
    /// the cell, possibly adjusting it by ref, the character moves to that cell's world point.
    /// base.SetPos is used because the override would call back into this method.
    /// </summary>
    public void SetupControllerPosition()
    {
        Stop(false);

        controllerPosition = Main.scene.MapLocation.ConvertWorldPointsToGrid(transform.localPosition);
        if (Main.scene.MapLocation.ValidatePosition(ref controllerPosition))
        {
            base.SetPos(new Vector2(Main.scene.MapLocation.ConvertGridToWorld(controllerPosition).x, Main.scene.MapLocation.ConvertGridToWorld(controllerPosition).y));
        }

    }

    /// <summary>
    /// Builds a walk to toPoint and returns its duration. It returns 0 when no path of at least two
    /// points exists; the character then stays put and IsMoving is false. The grid path becomes
    /// world points in stages, the timing is summed, and Movement runs once so the first position
    /// applies at once.
    /// </summary>
    public float MoveTo(Vector2 toPoint)
    {
        startMoveTime = Main.instance.TimeSinceAppStart();
        totalMoveTime = 0;

        if (controllerPosition == null)
        {
            SetupControllerPosition();
        }

        SceneMap.PathPoint endPos = Main.scene.MapLocation.ConvertWorldPointsToGrid(toPoint);
        if (Main.scene.MapLocation.ValidatePosition(ref endPos))
        {
            toPoint = Main.scene.MapLocation.ConvertGridToWorld(endPos);
        }

        path = Main.scene.MapLocation.Pathfinding(controllerPosition, endPos);

        if (path == null || path.Count <= 1)
        {
            Stop(false);
            path = null;
            return 0;
        }

        for (int i = 0; i < path.Count; ++i)
        {
            // Adding 0.5 to the grid coordinates puts each point at its cell centre.
            path[i].finalPoint = Main.scene.MapLocation.ConvertGridToWorld(path[i].x + 0.5f, path[i].y + 0.5f);
        }

        {
            // Straightens each run between control points, or between a control point and a path
            // end. It projects the points inside the run onto the line joining the run's ends, so
            // the stair-stepped grid route becomes straight strokes.
            int startI = 0;
            while (startI + 1 < path.Count)
            {
                int endI = startI + 1;
                for (; endI < path.Count; ++endI)
                {
                    if (endI + 1 == path.Count || path[endI].isControlPoint)
                    {
                        break;
                    }
                }

                Vector2 startPt = path[startI].finalPoint;
                Vector2 endPt = path[endI].finalPoint;

                for (int j = startI + 1; j < endI; ++j)
                {
                    path[j].finalPoint = path[j].finalPoint.PointToSegmentProject2(startPt, endPt);
                }

                startI = endI;
            }
        }

        // The target is kept inside the last cell, so the end offset cannot pull the final point
        // out of it.
        toPoint = ClampPathPoint(toPoint, path[path.Count - 1].x, path[path.Count - 1].y);

        Vector2 endOffset = toPoint - path[path.Count - 1].finalPoint;
        Vector2 startOffset = new Vector2(transform.localPosition.x, transform.localPosition.y) - path[0].finalPoint;

        // Blends the offsets linearly along the path, so it starts at the current position and
        // ends on the clamped target. With three points, point 0 gets startOffset, point 1 the
        // average of both, and point 2 endOffset. Count is at least 2 here, so the division is
        // defined.
        for (int i = 0; i < path.Count; ++i)
        {
            float offsetCoef = (float)i / (path.Count - 1);
            path[i].finalPoint += Utils.Lerp(startOffset, endOffset, offsetCoef);
        }

        {
            // Every point of a run gets the unit direction from the run's start to its end. A
            // control point shared by two runs keeps the later run's direction.
            int startI = 0;
            while (startI + 1 < path.Count)
            {
                int endI = startI + 1;
                for (; endI < path.Count; ++endI)
                {
                    if (endI + 1 == path.Count || path[endI].isControlPoint)
                    {
                        break;
                    }
                }

                Vector2 dirToNextControlPoint = path[endI].finalPoint - path[startI].finalPoint;
                dirToNextControlPoint.Normalize();

                for (int i = startI; i <= endI; ++i)
                {
                    path[i].directionToNextControlPoint = dirToNextControlPoint;
                }

                startI = endI;
            }
        }
        path[path.Count - 1].directionToNextControlPoint = path[path.Count - 2].directionToNextControlPoint;

        // Sums the same per-segment times that Movement walks through, so param reaches 1 exactly
        // at the end of the last segment.
        totalMoveTime = 0;

        for (int i = 0; i + 1 < path.Count; ++i)
        {
            float speed = (FindSpeedAtPoint(path[i + 1].finalPoint) + FindSpeedAtPoint(path[i].finalPoint)) * 0.5f;
            float len = (path[i + 1].finalPoint - path[i].finalPoint).magnitude;

            totalMoveTime += len / speed;
        }

        Movement();

        float delay = 0;
        return totalMoveTime + delay;
    }

    /// <summary>
    /// Clamps a world point into the world rectangle of grid cell (x, y), whose corners are the
    /// world points of (x, y) and (x + 1, y + 1).
    /// </summary>
    public Vector2 ClampPathPoint(Vector2 point, int x, int y)
    {
        Vector2 minCor = Main.scene.MapLocation.ConvertGridToWorld(x, y);
        Vector2 maxCor = Main.scene.MapLocation.ConvertGridToWorld(x + 1.0f, y + 1.0f);

        return new Vector2(Utils.Clamp(point.x, minCor.x, maxCor.x),
                           Utils.Clamp(point.y, minCor.y, maxCor.y));
    }

    public override void Clear()
    {
        
    }

    /// <summary>
    /// Finds the clip whose name hashes to idAnimation and plays it, passing the clip name as the
    /// state name. It records the length and start time for Update, and returns the length, or 0
    /// when no clip matches.
    /// </summary>
    public override float PlayAnimation(int idAnimation)
    {
        float animLength = 0;
        for (int i = 0; i < animationController.runtimeAnimatorController.animationClips.Count(); ++i)
        {
 
            if (Utils.GetHashPositive(animationController.runtimeAnimatorController.animationClips[i].name) == idAnimation)
            {
                animLength = animationController.runtimeAnimatorController.animationClips[i].length;
                animationController.PlayInFixedTime(animationController.runtimeAnimatorController.animationClips[i].name);
                
                this.animLength = animLength;

                countStart = Time.time;

                break;
            }
        }
        
       

        return animLength;
    }

    /// <summary>
    /// Hashes the name with Utils.GetHashPositive, the same hash the int overload compares clip
    /// names against.
    /// </summary>
    public float PlayAnimation(string name)
    {
        return PlayAnimation(Utils.GetHashPositive(name));
    }

    public bool isName(string name)
    {
        return animationController.GetCurrentAnimatorStateInfo(0).IsName(name);
    }
    
    public bool isAnim()
    {
        animationController.GetCurrentAnimatorStateInfo(0).IsName("F");
        return true;
    }

    /// <summary>
    /// True only while base layer 0 is in state "F"; false when there is no Animator.
    /// </summary>
    public bool isNoAnimation()
    {
        return animationController
            ? animationController.GetCurrentAnimatorStateInfo(0).IsName("F")
            : false;
    }

    public bool IsMoving()
    {
        return (null != path);
    }

    /// <summary>
    /// Does nothing unless a walk is active. With jumpToEnd, the character lands on the last path
    /// point; in every case path is cleared and the idle clip for the facing is played.
    /// </summary>
    public void Stop(bool jumpToEnd = false)
    {
        if (IsMoving() == true)
        {
            if (jumpToEnd == true && path != null && path.Count > 0)
            {
                base.SetPos(path.Last().finalPoint);
            }
            path = null;

            SetNormalAnimation();
        }
    }

    #endregion //overridden methods

    #region private methods

    /// <summary>
    /// Interpolates a zoom percentage for a height from the scene's zoom markers. near is the
    /// highest marker at or below bottomPos, and far is the lowest one above it. If only one side
    /// exists, both use it; with no markers the result is 100. Example: near at y 0 with scale 100
    /// and far at y 4 with scale 60 give, for bottomPos 1, t 0.25 and a zoom of 90.
    /// </summary>
    float FindZoom(float bottomPos)
    {
        if (Main.scene.ZoomObjects.Any() == false)
        {
            return 100.0f;
        }

        SceneZoom near = null;
        SceneZoom far = null;

        for (int i = 0; i < Main.scene.ZoomObjects.Count(); ++i)
        {
            SceneZoom zoom = Main.scene.ZoomObjects[i];
            if (bottomPos >= zoom.transform.localPosition.y)
            {
                if (near == null || zoom.transform.localPosition.y > near.transform.localPosition.y)
                {
                    near = zoom;
                }
            }
            else
            {
                if (far == null || zoom.transform.localPosition.y < far.transform.localPosition.y)
                {
                    far = zoom;
                }
            }
        }

        if (far == null)
        {
            far = near;
        }
        if (near == null)
        {
            near = far;
        }
        if (near == null)
        {
            return 100.0f;
        }

        float t = 0;
        // When far and near are the same marker, t stays 0 and the near scale comes back
        // unchanged.
        if (far.transform.localPosition.y > near.transform.localPosition.y + Mathf.Epsilon)
        {
            t = (bottomPos - near.transform.localPosition.y) / (far.transform.localPosition.y - near.transform.localPosition.y);
        }

        return Mathf.Lerp(near.scale, far.scale, t);
    }

    void Zoom()
    {
        float scale = FindZoom(GetBottomPos().y);
        // Zoom is a percentage, so 90 becomes a local scale of 0.9.
        transform.localScale = new Vector2(scale / 100.0f, scale / 100.0f);
    }

    public override void SceneObjectUpdate()
    {
        base.SceneObjectUpdate();

        // Movement runs before Zoom, so the scale matches this frame's new position.
        Movement();
        Zoom();
    }

    public void Update()
    {
        // Draws a horizontal debug line at the bottom height, visible in the editor.
        Debug.DrawLine(new Vector3(-10, GetBottomPos().y), new Vector3(10, GetBottomPos().y));

        if (animLength == 0)
        {
            return;
        }

        // Clears animLength once the clip started by PlayAnimation(int) has run its length since
        // countStart.
        float deltaTime = Time.time - countStart;

        if (deltaTime >= animLength)
        {
            this.animLength = 0;
        }

      
    }
    public void LateUpdate()
    {
        
    }

    #endregion //private methods

    #region animations
    /// <summary>
    /// Enum overload that plays the animator state named for the member; walk members map to
    /// hyphenated names, such as W_NE to "W-NE". Unlisted members play nothing, and unlike the int
    /// overload this one records no length.
    /// </summary>
    public void PlayAnimation(AnimationBase a_idAnimation)
    {

        switch (a_idAnimation)
        {
                   
            case AnimationBase.W_N:
                animationController.Play("W-N");
                break;
            case AnimationBase.W_NE:
                animationController.Play("W-NE");
                break;
            case AnimationBase.W_E:
                animationController.Play("W-E");
                break;
            case AnimationBase.W_SE:
                animationController.Play("W-SE");
                break;
            case AnimationBase.W_S:
                animationController.Play("W-S");
                break;
            case AnimationBase.W_SW:
                animationController.Play("W-SW");
                break;
            case AnimationBase.W_W:
                animationController.Play("W-W");
                break;
            case AnimationBase.W_NW:
                animationController.Play("W-NW");
                break;
            case AnimationBase.F:
                animationController.Play("F");
                break;
            case AnimationBase.FL:
                animationController.Play("FL");
                break;
            case AnimationBase.FR:
                animationController.Play("FR");
                break;
            case AnimationBase.B:
                animationController.Play("B");
                break;
            case AnimationBase.S_F:
                animationController.Play("S_F");
                break;
            case AnimationBase.S_B:
                animationController.Play("S_B");
                break;
            case AnimationBase.S_FL:
                animationController.Play("S_FL");
                break;
            case AnimationBase.S_FR:
                animationController.Play("S_FR");
                break;
            case AnimationBase.BR:
                animationController.Play("BR");
                break;
            case AnimationBase.BL:
                animationController.Play("BL");

                break;
            case AnimationBase.S_BL:
                animationController.Play("S_BL");
                break;
            case AnimationBase.S_BR:
                animationController.Play("S_BR");
                break;
            case AnimationBase.S_F1:
                animationController.Play("S_F1");
                break;
            case AnimationBase.S_F2:
                animationController.Play("S_F2");
                break;

        }
        
    }
    #endregion //animations

    #region utils
    /// <summary>
    /// The sorting order changes only when a renderer exists.
    /// </summary>
    public override void SetZ(int index)
    {
        if (renderer != null)
        {
            renderer.sortingOrder = index;
        }
    }

    public int GetZ()
    {
        if (renderer != null)
        {
            return renderer.sortingOrder;
        }
        // Reports 1 when there is no renderer.
        return 1;
    }

    public void OnDisable()
    {
        // Disabling or enabling this character makes the scene recompute its active controller;
        // nothing happens while no scene is set.
        if (Main.scene != null)
        {
             Main.scene.SetupActiveController();
        }
    }

    public void OnEnable()
    {
        if (Main.scene != null)
        {
             Main.scene.SetupActiveController();
        }
    }

    #endregion //utils
}
