/*
 * Runs a fracture repair in three progress steps. The player first drags scattered bone pieces
 * onto a tray, then drags each piece back to its recorded pose, then drags a metal plate into
 * place. internalStart records and scatters every part. The state runs RemoveBones, WaitTray,
 * FixingBones, AddingMetalPlate, WaitScrews through changeToState, which calls endState and then
 * startState. On press a piece is picked by raycast, while pressing it follows the finger's
 * world-space delta, and on release it drops on the tray or snaps home. Timed states hook handlers
 * onto internalUpdate that unhook themselves when _waitTimer runs out.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BoneFracture : WoundBase {
	public GameObject[] boneParts;
	public GameObject metalPlate;
	public GameObject[] screws;
	public Material bonesMaterial;
	public Material marrowMaterial;
	public Texture2D bonesBloodTexture;
	public Texture2D marrowBloodTexture;
	public Texture2D bonesCleanTexture;
	public Texture2D marrowCleanTexture;
	public float distanceToSnap = 0.1f;
	public float minDistanceRandomScatter = 0.05f;
	public float maxDistanceRandomScatter = 0.3f;
	public float xRotationRange = 20;
	public float yRotationRange = 20;
	public float zRotationRange = 20;
	public float scatterPiecesHeightDifference = 0.1f;
	public SpecialMessages fixBonesMessage;
	public SpecialMessages AddPlateMessage;
	public SpecialMessages correctToolMessage;
	public SpecialMessages wrongToolMessage;
	public SpecialMessages mistakeMessage;
	public SpecialMessages removeInactivityMessage;
	public SpecialMessages fixInactivityMessage;
	public SpecialMessages plateInactivityMessage;

	/// <summary>
	/// None is only the starting value, so the first changeToState skips endState.
	/// </summary>
	public enum FactureState { RemoveBones, WaitTray, FixingBones, AddingMetalPlate, WaitScrews, None}
	private List<ScatterPiece> _bonePieces = new List<ScatterPiece>();
	private ScatterPiece _metalPlate;
	private FactureState _currentState = FactureState.None;
	/// <summary>
	/// Incremented once per bone part. It is the target for both the tray count and the fixed
	/// count.
	/// </summary>
	private int _bonePiecesToFix = 0;
	private int _bonePiecesFixed = 0;
	/// <summary>
	/// Goes up when a piece is dropped on the tray and down when one is lifted off. Reaching zero
	/// on a lift sends the tray out.
	/// </summary>
	private int _bonePiecesOnTray = 0;
	/// <summary>
	/// Parts lifted off the tray are reparented here, which detaches them from the tray's movement.
	/// </summary>
	private Transform _metalPlateParent = null;
	//dragging bone
	private float _dragCheckDistance;
	private ScatterPiece _draggingPiece;
	private Vector3 _lastDragPos;
	/// <summary>
	/// Shared by updateWaitTray, updateEnterTray and updateWaitScrews. Each startState branch
	/// resets it before hooking its handler.
	/// </summary>
	private float _waitTimer = 0f;
	private bool _trayInScreen = false;
	
	public override void internalStart (){
		base.internalStart ();
		_bonePiecesFixed = 0;
		for(int i = 0; i < boneParts.Length; i++){
			GameObject bone = boneParts[i];
			//bone pieces
			ScatterPiece piece = createScatterPiece(bone);

			_bonePieces.Add(piece);
			_bonePiecesToFix ++;
		}

		//hiding screws
		for(int i = 0; i < screws.Length; i++){
			screws[i].SetActive(false);
		}

		//metal plate
		_metalPlate = createScatterPiece(metalPlate);
		// The parent must be read before startState reparents the plate to the tray.
		_metalPlateParent = _metalPlate.partTransform.parent;
		// The plate stays hidden until the AddingMetalPlate state shows it on the tray.
		_metalPlate.partTransform.gameObject.SetActive(false);

		//scatter the pieces
		for (int i = 0; i < _bonePieces.Count; i++) {
			ScatterPiece piece = _bonePieces[i];
			// With min 0.05 and max 0.3, a distance of 0.2 moves the piece 0.2 world units along
			// the normalized random direction.
			float distance = UnityEngine.Random.Range(minDistanceRandomScatter,maxDistanceRandomScatter);
			Vector3 randomDir = new Vector3(UnityEngine.Random.Range(-1f,1f),UnityEngine.Random.Range(-1f,1f),UnityEngine.Random.Range(-1f,1f));
			randomDir.Normalize();
			piece.currentPos += randomDir * distance;
			piece.partTransform.position = piece.currentPos;
			Quaternion randomRot = piece.originalRotation;
			// Offsets compose on top of the original rotation, about z then x then y, each within
			// plus or minus its range in degrees.
			randomRot *= Quaternion.Euler(Vector3.forward * UnityEngine.Random.Range(-zRotationRange,zRotationRange));
			randomRot *= Quaternion.Euler(Vector3.right * UnityEngine.Random.Range(-xRotationRange,xRotationRange));
			randomRot *= Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(-yRotationRange,yRotationRange));
			piece.partTransform.rotation = randomRot;
		}

		//materials
		bonesMaterial.mainTexture = bonesBloodTexture;
		marrowMaterial.mainTexture = marrowBloodTexture;

		//start state
		changeToState(FactureState.RemoveBones);

		//add progress steps
		int progressSteps = 3;
		_operationstage.addSurgeryAction(progressSteps);
		_operationstage.setProgressSteps(progressSteps);
	}
	
	public override void onPress(Vector2 fingerPos){
		base.onPress(fingerPos);

		// Any tool other than forceps counts as a mistake. OperationToolEntries.MAX is simply
		// ignored.
		if(_operationstage.getCurrentSelectedTool() != OperationToolEntries.FORCEPS){
			if(_operationstage.getCurrentSelectedTool() != OperationToolEntries.MAX){
				_operationstage.operationMistake(_lastFingerPos);
			}
			return;
		}

		_woundHelperLogic.touchCorrectAction();

		//check if touched some bone part
		Ray ray = _mainCamera.ScreenPointToRay(fingerPos);
		RaycastHit rayHit;
		if(Physics.Raycast(ray, out rayHit)){
			// Pieces are matched by MeshFilter identity, so a hit object without one is ignored.
			MeshFilter filter = rayHit.collider.GetComponent<MeshFilter>();
			if(filter != null){
				checkPiecePress(fingerPos,filter,rayHit);
			}
		}
	}
	
	private void checkPiecePress(Vector2 fingerPos, MeshFilter filter, RaycastHit hit){
		switch(_currentState){
		case FactureState.RemoveBones:
		case FactureState.FixingBones:
			for(int i = 0; i < _bonePieces.Count; i++){
				ScatterPiece piece = _bonePieces[i];
				// Fixed pieces cannot be grabbed again, and the loop stops at the first matching
				// piece.
				if(!piece.fixedPart && filter == piece.partMeshFilter){
					isWorkingInWound();
					if(_currentState == FactureState.RemoveBones){
						_trayHighlight.SetActive(true);
					}
					_dragCheckDistance = hit.distance;
					_draggingPiece = piece;
					//bone not picked up
					if(!_draggingPiece.breakFromBody){
						Vector2 pos = _mainCamera.WorldToScreenPoint(piece.currentPos);
						// On the first pickup the piece is lifted to its own depth, keeping its
						// screen position. With trayCameraDistance 2 and height difference 0.1,
						// piece 0 sits at depth 1.9 and piece 2 at 1.7, so no two pieces share a
						// drag depth.
						_dragCheckDistance = trayCameraDistance - (scatterPiecesHeightDifference * (1f + i));
						piece.currentPos = _mainCamera.ScreenToWorldPoint(new Vector3(pos.x,pos.y,_dragCheckDistance));
						piece.partTransform.position = piece.currentPos;
						_draggingPiece.breakFromBody = true;
						_efficiencyStartTime = Time.time;
						Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.PickUpBone,false,AudioEventsType.None,false,false);
					}
					// Baseline for onPressing, so the piece moves by the finger's delta instead of
					// jumping under the finger.
					_lastDragPos = _mainCamera.ScreenToWorldPoint(new Vector3(fingerPos.x, fingerPos.y, _dragCheckDistance));
					//check if was on tray
					if(_draggingPiece.pieceOnTray){
						// While parented to the tray the piece moved with it without updating
						// currentPos, so currentPos is resynced from the transform.
						_draggingPiece.currentPos = _draggingPiece.partTransform.position;
						_draggingPiece.pieceOnTray = false;
						_draggingPiece.partTransform.parent = _metalPlateParent;
						_bonePiecesOnTray --;
						if(_bonePiecesOnTray <= 0){
							_trayAnimator.SetTrigger("ExitTray");
							Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.TrayEnterOrExit,false,AudioEventsType.None,false,false);
						}

						_efficiencyStartTime = Time.time;
						updateDragHelperPositions();
					}
					break;
				}
			}
		break;
		case FactureState.AddingMetalPlate:
			// The plate keeps the raycast hit depth. As the only item on the tray, taking it sends
			// the tray out at once.
			if(filter == _metalPlate.partMeshFilter){
				isWorkingInWound();

				_dragCheckDistance = hit.distance;
				_draggingPiece = _metalPlate;
				//check if was on tray
				if(_metalPlate.pieceOnTray){
					_metalPlate.currentPos = _metalPlate.partTransform.position;
					_metalPlate.pieceOnTray = false;
					_metalPlate.partTransform.parent = _metalPlateParent;
					_trayAnimator.SetTrigger("ExitTray");
					Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.TrayEnterOrExit,false,AudioEventsType.None,false,false);
					Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.PickUpMetal,false,AudioEventsType.None,false,false);
					_efficiencyStartTime = Time.time;
				}
				_lastDragPos = _mainCamera.ScreenToWorldPoint(new Vector3(fingerPos.x, fingerPos.y, _dragCheckDistance));

			}
			break;
		}
	}

	public override void onPressing(Vector2 fingerPos){
		base.onPressing(fingerPos);
		if(_draggingPiece != null){
			_woundHelperLogic.touchCorrectAction();
			//move bone part
			Vector3 newPos = _mainCamera.ScreenToWorldPoint(new Vector3(fingerPos.x, fingerPos.y, _dragCheckDistance));
			// Moving by the difference between successive finger points keeps the offset between
			// finger and piece that existed at press time.
			Vector3 diff = (newPos - _lastDragPos);
			_draggingPiece.currentPos = _draggingPiece.currentPos + diff;
			_draggingPiece.partTransform.position = _draggingPiece.currentPos;
			_lastDragPos = newPos;
		}
	}
	
	public override void onRelease(){
		base.onRelease();
		if(_draggingPiece != null){
			Vector3 screenPos = _mainCamera.WorldToScreenPoint(_draggingPiece.currentPos);
			// A piece released off screen is shifted back onto the screen edge.
			if(screenPos.x > Screen.width || screenPos.x < 0f || screenPos.y > Screen.height || screenPos.y < 0f){
				Vector3 offScreenWorldPos = _mainCamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, _dragCheckDistance));
				screenPos.x = Mathf.Clamp(screenPos.x,0f,Screen.width);
				screenPos.y = Mathf.Clamp(screenPos.y,0f,Screen.height);
				Vector3 clampedWorldPos = _mainCamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, _dragCheckDistance));
				// The offset is taken between two points at the same drag depth. A screen x of -50
				// clamped to 0 shifts the piece by the world width of 50 pixels at that depth.
				Vector3 clampOffset = clampedWorldPos - offScreenWorldPos;
				_draggingPiece.currentPos = _draggingPiece.currentPos + clampOffset;
				_draggingPiece.partTransform.position = _draggingPiece.currentPos;
				_lastDragPos = clampedWorldPos;
			}
			switch(_currentState){
			case FactureState.RemoveBones:
				_trayHighlight.SetActive(false);
				if(checkIfOnTray(_draggingPiece.currentPos)){
					// Disabling the collider stops tray pieces from being picked again in this
					// state. FixingBones re-enables it.
					_draggingPiece.partCollider.enabled = false;
					_operationstage.ShowGoodFeedback();
					
					_draggingPiece.partTransform.parent = _trayObjTransform;
					_draggingPiece.pieceOnTray = true;
					_bonePiecesOnTray ++;
					// Once every piece is on the tray, the state moves to WaitTray and the tray
					// leaves.
					if(_bonePiecesOnTray >= _bonePiecesToFix){
						GameLog.Log("bone pieces ready");
						changeToState(FactureState.WaitTray);
						_trayAnimator.SetTrigger("ExitTray");
					Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.TrayEnterOrExit,false,AudioEventsType.None,false,false);
					}

					// With 2 of 4 pieces on the tray, the ratio is 0.5.
					changeWoundReadyRatio((float)_bonePiecesOnTray / (float)_bonePiecesToFix);
					calculatePincerToTrayEfficiency(Time.time-_efficiencyStartTime);
				}
				break;
			// Serves FixingBones and AddingMetalPlate: a release near the original pose snaps the
			// part home.
			default:
				Vector2 oldPos = _mainCamera.WorldToScreenPoint(_draggingPiece.originalPos);
				Vector2 pos = _mainCamera.WorldToScreenPoint(_draggingPiece.currentPos);
				// The screen offset is taken as a fraction of the camera size. On a 1000x500
				// camera an offset of 60x30 pixels becomes (0.06, 0.06), magnitude about 0.085,
				// which snaps at the default 0.1.
				Vector2 dist = oldPos - pos;
				dist.x /= _mainCamera.pixelWidth;
				dist.y /= _mainCamera.pixelHeight;
				if(dist.magnitude <= distanceToSnap){
					_draggingPiece.currentPos = _draggingPiece.originalPos;
					_draggingPiece.partTransform.position = _draggingPiece.originalPos;
					_draggingPiece.partTransform.rotation = _draggingPiece.originalRotation;
					_draggingPiece.fixedPart = true;
					_draggingPiece.partCollider.enabled = false;
					_operationstage.ShowGoodFeedback();

					calculatePincerFromTrayEfficiency(Time.time-_efficiencyStartTime);

					switch(_currentState){
					case FactureState.FixingBones:
						Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.PlaceBackBone,false,AudioEventsType.None,false,false);
						
						_bonePiecesFixed ++;
						if(_bonePiecesFixed >= _bonePiecesToFix){
							GameLog.Log("bone pieces ready");
							changeToState(FactureState.AddingMetalPlate);
						}
						changeWoundReadyRatio((float)_bonePiecesFixed / (float)_bonePiecesToFix);
						break;
					case FactureState.AddingMetalPlate:
						Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.PlaceMetalPlateOnBone,false,AudioEventsType.None,false,false);

						RectTransform rect = _operationstage.getHudLogic().GetComponent<RectTransform>();
						List<Vector2> pieces = new List<Vector2>();
						//screw positions
						for(int i = 0; i < screws.Length; i ++){
							screws[i].SetActive(true);
							// Viewport coordinates are scaled by the HUD rect and shifted by half
							// its size, so the origin is the HUD centre. Viewport (0.75, 0.5) on
							// 800x600 gives (200, 0).
							Vector2 screwNewPos = _mainCamera.WorldToViewportPoint(screws[i].transform.position);
							screwNewPos = new Vector2(screwNewPos.x * rect.sizeDelta.x, screwNewPos.y * rect.sizeDelta.y);
							screwNewPos -= rect.sizeDelta * 0.5f;
							pieces.Add(screwNewPos);
						}

						_woundHelperLogic.setAndShowScrewEffects(pieces);

						changeToState(FactureState.WaitScrews);
						changeWoundReadyRatio(1f);
						break;
					}
				}
				break;
			}

			// Clearing the drag before the refresh lets the helpers reflect the new state and the
			// fixed flags.
			_draggingPiece = null;
			updateDragHelperPositions();
		}
	}

	/// <summary>
	/// Ends the old state before starting the new one, so its cleanup and progress step run first.
	/// </summary>
	private void changeToState(FactureState state){
		if(_currentState != FactureState.None){
			endState(_currentState);
		}
		_currentState = state;
		startState(_currentState);
	}

	private void endState (FactureState state){
		// Every state change cancels any working-in-wound status that isWorkingInWound set on
		// press.
		cancelWorkingInWound();
		switch(state){
		case FactureState.RemoveBones:
			_operationstage.succeedProgressStep();
			_trayHighlight.SetActive(false);
			// The state's enum value is passed as an int.
			Singleton<ProfileManager>.Instance.LocalProfileData.SetDragToolUsage((int)state);
			break;
		case FactureState.WaitTray:
			//do nothing else
			break;
		case FactureState.FixingBones:
			_operationstage.succeedProgressStep();
			Singleton<ProfileManager>.Instance.LocalProfileData.SetDragToolUsage((int)state);
			break;
		case FactureState.AddingMetalPlate:
			_operationstage.succeedProgressStep();
			Singleton<ProfileManager>.Instance.LocalProfileData.SetDragToolUsage((int)state);
			break;
		}
	}

	private void startState (FactureState state){
		switch(state){
		case FactureState.RemoveBones:
			_operationstage.ShowSelectToolGlow(OperationToolEntries.FORCEPS);
			_inactivityMessage = removeInactivityMessage;
			break;
		case FactureState.WaitTray:
			//wait for pieces to drop on tray
			internalUpdate += updateWaitTray;
			_waitTimer = 2f;
			break;
		case FactureState.FixingBones:
			_inactivityMessage = fixInactivityMessage;
			bonesMaterial.mainTexture = bonesCleanTexture;
			marrowMaterial.mainTexture = marrowCleanTexture;

			//setup randomization order
			List<Transform> bones = _bonePieces.Select(bone => bone.partTransform).ToList();
			// Only the bone transforms are handed over, for the tray container to arrange.
			_trayContainerObj.RandomizeTransformsInTray(bones);

			//enable colliders
			for(int i = 0; i < _bonePieces.Count; i++){
				ScatterPiece bone = _bonePieces[i];
				bone.partCollider.enabled = true;
				// The rotation is reset so the player only has to position each piece. The snap
				// also restores rotation.
				bone.partTransform.rotation = bone.originalRotation;
			}

			_trayAnimator.SetTrigger("EnterTray");
			Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.TrayEnterOrExit,false,AudioEventsType.None,false,false);
			_operationstage.showSpecialMessage((int)fixBonesMessage);
			internalUpdate += updateEnterTray;
			_waitTimer = 1f;
			break;
		case FactureState.AddingMetalPlate:
			_inactivityMessage = plateInactivityMessage;
			_metalPlate.partTransform.parent = _trayObjTransform;
			// The plate sits at a fixed local offset inside the tray.
			_metalPlate.partTransform.localPosition = new Vector3(0f,-0.19f,-0.1f);
			_metalPlate.partTransform.gameObject.SetActive(true);
			_trayAnimator.SetTrigger("EnterTray");
			Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.TrayEnterOrExit,false,AudioEventsType.None,false,false);
			_metalPlate.pieceOnTray = true;
			_operationstage.showSpecialMessage((int)AddPlateMessage);
			internalUpdate += updateEnterTray;
			_waitTimer = 1f;
			break;
		case FactureState.WaitScrews:
			//wait screws to appear
			internalUpdate += updateWaitScrews;
			_waitTimer = 1f;
			break;
		}
	}

	/// <summary>
	/// After 2 seconds the state moves to FixingBones. The handler is removed after changeToState,
	/// and touchCorrectAction keeps the helper active meanwhile.
	/// </summary>
	private void updateWaitTray(float dt){
		_waitTimer -= dt;
		if(_waitTimer <= 0f){
			changeToState(FactureState.FixingBones);
			internalUpdate -= updateWaitTray;
		}
		_woundHelperLogic.touchCorrectAction();
	}

	/// <summary>
	/// After 1 second the handler unhooks itself and then reports the wound as ready.
	/// </summary>
	private void updateWaitScrews(float dt){
		_waitTimer -= dt;
		if(_waitTimer <= 0f){
			internalUpdate -= updateWaitScrews;
			woundReady();
		}
	}

	/// <summary>
	/// Helper positions are refreshed once, when the timer ends, so they use the tray's settled
	/// positions.
	/// </summary>
	private void updateEnterTray(float dt){
		_waitTimer -= dt;
		_woundHelperLogic.touchCorrectAction();
		if(_waitTimer <= 0f){
			updateDragHelperPositions();
			internalUpdate -= updateEnterTray;
		}
	}

	/// <summary>
	/// Refreshes the drag helpers, shows the Drag helper, places the tray and plays its entry
	/// animation.
	/// </summary>
	public override void OnCameraFinishedMovement(){
		updateDragHelperPositions();
		_woundHelperLogic.activeHelper(WoundHelpersLogic.HelperType.Drag);
		_trayInScreen = true;
		//tray animation
		placeTray();
		_trayAnimator.SetTrigger("EnterTray");
		Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.TrayEnterOrExit,false,AudioEventsType.None,false,false);
	}

	/// <summary>
	/// Sends HUD-centred screen positions of the parts still to be handled in the current state.
	/// WaitTray, WaitScrews and None send an empty list, which leaves nothing to mark.
	/// </summary>
	private void updateDragHelperPositions(){
		RectTransform rect = _operationstage.getHudLogic().GetComponent<RectTransform>();
		List<Vector2> pieces = new List<Vector2>();
		_woundHelperLogic.DragState = _currentState;
		switch(_currentState){
		case FactureState.RemoveBones:
			for(int i = 0; i < _bonePieces.Count; i++){
				ScatterPiece piece = _bonePieces[i];
				if(!piece.pieceOnTray){
					Vector2 pos = _mainCamera.WorldToViewportPoint(piece.partTransform.position);
					pos = new Vector2(pos.x * rect.sizeDelta.x, pos.y * rect.sizeDelta.y);
					pos -= rect.sizeDelta * 0.5f;
					pieces.Add(pos);
				}
			}
			break;
		case FactureState.FixingBones:
			for(int i = 0; i < _bonePieces.Count; i++){
				ScatterPiece piece = _bonePieces[i];
				if(!piece.fixedPart){
					Vector2 pos = _mainCamera.WorldToViewportPoint(piece.partTransform.position);
					pos = new Vector2(pos.x * rect.sizeDelta.x, pos.y * rect.sizeDelta.y);
					pos -= rect.sizeDelta * 0.5f;
					pieces.Add(pos);
				}
			}
			break;
		case FactureState.AddingMetalPlate:
			if(!_metalPlate.fixedPart){
				Vector2 pos = _mainCamera.WorldToViewportPoint(_metalPlate.partTransform.position);
				pos = new Vector2(pos.x * rect.sizeDelta.x, pos.y * rect.sizeDelta.y);
				pos -= rect.sizeDelta * 0.5f;
				pieces.Add(pos);
			}
			break;
		}
		_woundHelperLogic.setDragPositions(pieces);
	}

	public override SpecialMessages getMistakeMessage(){
		return mistakeMessage;
	}
	public override SpecialMessages getWrongToolMessage(){
		return wrongToolMessage;
	}
	public override SpecialMessages getCorrectToolMessage(OperationToolEntries buttonType){
		return correctToolMessage;
	}

	/// <summary>
	/// Shows the current step's instruction message again, only in FixingBones or AddingMetalPlate.
	/// </summary>
	public override void onEndQte (){
		switch(_currentState){
		case FactureState.FixingBones:
			_operationstage.showSpecialMessage((int)fixBonesMessage);
			break;
		case FactureState.AddingMetalPlate:
			_operationstage.showSpecialMessage((int)AddPlateMessage);
			break;
		}
	}
}
