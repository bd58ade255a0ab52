/*
 * Moves the player through the maze one cell at a time and turns in quarter steps. RoratePlayer
 * and MovePlayer only set a new direction or target cell; Update then animates the turn and the
 * walk and commits CurrentPoint on arrival. Both refuse to start while moving, while a turn is
 * unfinished, when the game is not running or is busy, or once the hero is dead. CurrentPoint must
 * be assigned before Start, which snaps the player there.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerController : MonoBehaviour {
    public static PlayerController inst;

    public MazeCell CurrentPoint;
    public Direction currentDirection;
    public bool CanMove;
    public bool CanRotate;
    
    /// <summary>
    /// Предыдущее направление.
    /// </summary>
    Direction prewDirection;
    /// <summary>
    /// Grid step per direction as (x, z), filled in Start; the same offsets index maze cells by X
    /// and Y.
    /// </summary>
    Dictionary<Direction, Vector2> dirs;
    
	MazeCell desiredPoint;
	/// <summary>
	/// Turn animation from prewDirection to currentDirection, running from 0 to 1. A new turn needs
	/// it above 0.99, and a step needs it above 0.999.
	/// </summary>
	float rotationProgress;
    
    public bool isMoving { get; private set; }

    /// <summary>
    /// Получаем текущий Vector3
    /// </summary>
    Vector3 CurrentDirectionVector {
        get {
            return new Vector3(
                dirs[currentDirection].x,
                0,
                dirs[currentDirection].y
            );
        }
    }

    float PrevStepSound = 0;
    
    /// <summary>
    /// Adds angle to the direction's number and wraps once into 0..3: 3 + 1 gives 0 and 0 - 1 gives
    /// 3. A single wrap covers results from -4 to 7.
    /// </summary>
    public static Direction Rorate(Direction direction, int angle) {

		int tmpDir = (int)direction + angle;

		if (tmpDir < 0) {
			tmpDir = 4 + tmpDir;
		}

		if (tmpDir > 3) {
			tmpDir -= 4;
		}

        return (Direction)tmpDir;
    }

    public void RoratePlayer(int angle) {
        if (GameGUI.inst.GameStatus != GameStatusEnum.Game || GameGUI.inst.IsBusy ||
			CharacterManager.Current.IsDead || !CanRotate) return;

        if (!isMoving && rotationProgress > 0.99f) {
            prewDirection = currentDirection;
            currentDirection = Rorate(currentDirection, angle);
            rotationProgress = 0f;
        }
    }

    public void MovePlayer(bool forward) {
        if (GameGUI.inst.GameStatus != GameStatusEnum.Game || GameGUI.inst.IsBusy || 
			!CanMove || CharacterManager.Current.IsDead) return;

        if (!isMoving && rotationProgress > 0.999f) {
            
            // Backward is the current direction turned by 2.
            var dir = Rorate(currentDirection, forward ? 0 : 2);
            if (CurrentPoint.Walls[(int)dir] == WallStatuEnum.Close) return;

            RaycastHit hit;
            // Any collider within 2 units along the step blocks it. A forward bump into an object
            // named magicWall sets isMoving for just one frame, because desiredPoint stays put and
            // Update clears the flag. That bump also fires a fireball, at most once per 3 seconds.
            if (Physics.Raycast(CurrentPoint.WorldPosition, new Vector3(dirs[dir].x, 0, dirs[dir].y).normalized, out hit, 2f)) {
                if (forward && hit.collider.gameObject.name == "magicWall") {
                    isMoving = true;
                    
                    if (!isCantWalkThrow) {
                        isCantWalkThrow = true;
                        StartCoroutine(CantWalkThrow(hit.collider.transform.position));
                    }
                }
            } else {
                // The target is the neighbouring cell by grid offset; reaching the maze end point
                // sets Win as the step begins.
                int x = CurrentPoint.X + (int)dirs[dir].x;
                int y = CurrentPoint.Y + (int)dirs[dir].y;

                desiredPoint = GameBehaviour.inst.maze.Cells[x, y];
                
                isMoving = true;
                GameBehaviour.inst.ClearActions();

				AlchemistTable.Hide();

                if (desiredPoint == GameBehaviour.inst.maze.EndPoint) {
                    GameGUI.inst.GameStatus = GameStatusEnum.Win;
                }

                RaycastHit objHit;
                // Objects on the target cell are found by a 3-unit downward ray and triggered with
                // UseItem(false).
                if (Physics.Raycast(desiredPoint.WorldPosition, Vector3.down, out objHit, 3f)) {
                    var objList = objHit.collider.GetComponentsInChildren<InteractiveObject>();
                    foreach(var obj in objList) {
                        obj.UseItem(false);
                    }
                }
            }
        }
    }

    bool isCantWalkThrow = false;
    /// <summary>
    /// Spawns a fireball at the wall aimed back at the player, then allows another after 3 seconds.
    /// </summary>
    System.Collections.IEnumerator CantWalkThrow(Vector3 objPos) {
        
        var fireball = Instantiate(Loader.GetObject("FireBallPrefab")) as GameObject;
        var ray = new Ray(transform.position, (transform.position - objPos).normalized);
        fireball.transform.position = objPos;
        fireball.transform.forward = ray.direction;

        FlyAndDie.Init(fireball, 100, ray.direction * 3, 5, Loader.GetObject("FireHitPrefab") as GameObject, false, true);

        yield return new WaitForSeconds(3);
        isCantWalkThrow = false;
    }

    #region unity
    void Start() {
        inst = this;
        dirs = new Dictionary<Direction, Vector2>();
        dirs.Add(Direction.Forward, new Vector2(0, 1));
		dirs.Add(Direction.Right, new Vector2(1, 0));
		dirs.Add(Direction.Backward, new Vector2(0, -1));
        dirs.Add(Direction.Left, new Vector2(-1, 0));

        desiredPoint = CurrentPoint;
        prewDirection = currentDirection;
        transform.position = desiredPoint.WorldPosition;

		isMoving = false;
        CanMove = true;
        CanRotate = true;
    }
    /// <summary>
    /// Заставляем игрока ходить. 
    /// </summary>
    void Update() {
        if (CharacterManager.Current.IsDead) {
	        // While dead, the body sinks toward height 0.2 and rolls toward 50 degrees about Z;
	        // input and walking stop.
	        transform.localPosition = Vector3.Lerp(transform.localPosition, new Vector3(desiredPoint.WorldPosition.x, 0.2f, desiredPoint.WorldPosition.z), Time.deltaTime * 2f);
            transform.localEulerAngles = Vector3.Lerp(transform.localEulerAngles,
                new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, 50),
                Time.deltaTime);
            return;
        }

        if (isMoving) {
            if (Time.timeSinceLevelLoad > PrevStepSound + 0.6f) {
                SoundManager.Instance.FootSteps(transform.position, 1f);
                PrevStepSound = Time.timeSinceLevelLoad;
            }
        }

        // Axis input beyond 0.5 turns or steps the player, and is ignored during cinematics.
        if (!GameGUI.inst.IsCinematic) {
            // центральное движение в лево
            if (!isMoving && Input.GetAxis("Horizontal") < -0.5f) RoratePlayer(-1);
            
            // центральное движение в право
            if (!isMoving && Input.GetAxis("Horizontal") > 0.5f) RoratePlayer(1);

            // центральное движение Forward
            if (!isMoving && Input.GetAxis("Vertical") > 0.5f) MovePlayer(true);

            // центральное движение Backward
            if (!isMoving && Input.GetAxis("Vertical") < -0.5f) MovePlayer(false);
        }

		Quaternion targetRotation = Quaternion.LookRotation(new Vector3(dirs[currentDirection].x, 0, dirs[currentDirection].y));
		Quaternion previousRotation = Quaternion.LookRotation(new Vector3(dirs[prewDirection].x, 0, dirs[prewDirection].y));

		// Turns advance at 2 per second, so a quarter turn takes 0.5 seconds.
		transform.rotation = Quaternion.Lerp(previousRotation, targetRotation, rotationProgress);
		if (rotationProgress < 1f) {
            rotationProgress = Mathf.Clamp01(rotationProgress + Time.deltaTime * 2f);
        }

        // Frame rate independent walking block
        if ((desiredPoint.WorldPosition - transform.position).magnitude > 0.01f) {
            // Walks at 3 units per second toward the target.
            Vector3 normalVector = (desiredPoint.WorldPosition - transform.position).normalized;
            Vector3 frameDelta = normalVector * Time.deltaTime * 3;
            transform.position += frameDelta;

            // The second vector is the offset before this frame's step. A negative dot product
            // with the offset after the step means the target was passed, so the position snaps to
            // it and the move completes.
            if (Vector3.Dot(desiredPoint.WorldPosition - transform.position, desiredPoint.WorldPosition - transform.position + frameDelta) < 0) {
                transform.position = desiredPoint.WorldPosition;
                CurrentPoint = desiredPoint;
                isMoving = false;
            }
        }
        else {
            transform.position = desiredPoint.WorldPosition;
            CurrentPoint = desiredPoint;
            isMoving = false;
        }
    }
    #endregion
}
