/*
 * Draws a prize wheel and spins it to a chosen piece. create builds the layer through init, which
 * lays out one WheelPiece per model on a rotating board, adds a frame and a pointer, and schedules
 * update every frame. doRotate picks the target angle and enters START. update then drives the
 * states: START spins and slows the board until it reaches the target, FINISH blinks the winning
 * piece, and RESULT holds it lit before returning to BEFORE_START and raising onEndTurn. The angle
 * lives in _rotationTemp and is copied into the board's Rotation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CocosDenshion;
using CocosSharp;
using Wallet;
using Wallet.ViewModels;

namespace Wallet
{
public class LuckySpin : CCLayerColor
{
	WheelPiece _pResultPieces;
	WheelState _eState;
	CCLayerColor _pBoard;
	float _fVelocityRotate;
	float _fDeltaTime;
	int _nTime;
	float _fFinishTime;
	float _fFinishRotate;
	bool _bAllowStopRotate;
	float _fDeltaVelocity;
	float _fDT_Light;
	float _fTimeFinishEffect;
	WheelPieceType _eCurPieceType;
	private List<WheelPiece> _listPieces = new List<WheelPiece>();
	/// <summary>
	/// Invoked once when a spin's result display ends.
	/// </summary>
	public System.Action onEndTurn;

	/// <summary>
	/// Accumulated board angle in degrees; it grows during a spin and is wrapped modulo 360 at the
	/// next doRotate.
	/// </summary>
	private float _rotationTemp = 0;
	private float _degreePie = 1;
	PieceConfig _eCurPieceConfigType;

	int _deltaRotation = 0;
	bool _bFinished;
	public LuckySpin() : base(CCColor4B.Transparent)
	{
		_pResultPieces = null;
		_fVelocityRotate = 1000.0f;
		_fDeltaTime = 0.0f;
		_nTime = 3;
		_fFinishRotate = 0;


		_fDeltaVelocity = 0.0f;
		_bAllowStopRotate = false;

		_fFinishTime = 2.0f;
		_fDT_Light = 0.0f;

		_eState = WheelState.BEFORE_START;
		onEndTurn = null;
		_fTimeResult = 0.0f;
		_fTimeFinishEffect = 0.0f;
		_rotationTemp = 0;
	}
	public static LuckySpin create(List<PieceUrlModel> listPiece)
	{
		LuckySpin ret = new LuckySpin();
		if (ret != null && ret.init(listPiece))
		{
			return ret;
		}
		else
		{
			return null;
		}

	}
	public void doRotate(PieceConfig type)
	{
		_eCurPieceConfigType = type;
		_eCurPieceType = convertPieceType(type);

		// Wrapping keeps the start angle within one turn, matching the modulo-360 comparisons in
		// updatePieces.
		_rotationTemp %= 360;
		_pBoard.Rotation = _rotationTemp;
		int indexPie = 0;
		// Finds the board position of the first piece of the requested type; if none matches, the
		// target stays at index 0.
		for (int i = 0; i < _listPieces.Count(); i++)
		{
			var piece = _listPieces[i];
			if (piece.PieceType == _eCurPieceType)
			{
				indexPie = piece.Index;
				break;
			}
		}
		_deltaRotation = 0;
		// Example: 8 pieces give 45 degrees each, so a piece at index 3 stops at 135 degrees, the
		// angle that cancels the -135 rotation init gave it.
		_fFinishRotate = (indexPie) * _degreePie + _deltaRotation;

		// Spin starts at 1500 degrees per second; _nTime counts down seconds to pick the slowdown
		// step in updatePieces.
		_fVelocityRotate = 1500.0f;
		_fDeltaTime = 0.0f;
		_nTime = 2;


		_bAllowStopRotate = false;

		_fFinishTime = 2.0f;
		_fDT_Light = 0.0f;

		_eState = WheelState.START;
		_fTimeFinishEffect = 0.0f;
		_bFinished = false;
		_fTimeResult = 0.0f;
		_bFirstResult = false;
		_bShowWinEff = false;
		resetStateWheel();
	}
	void stop()
	{
		_eState = WheelState.BEFORE_START;
		CocosDenshion.CCSimpleAudioEngine.SharedEngine.StopBackgroundMusic(false);
	}
	/// <summary>
	/// Maps config values one to one; any value not listed falls back to GIFT_1.
	/// </summary>
	WheelPieceType convertPieceType(PieceConfig type)
	{
		WheelPieceType ret = WheelPieceType.GIFT_1;

		switch (type)
		{
			case PieceConfig.GIFT_1:
				ret = WheelPieceType.GIFT_1;
				break;
			case PieceConfig.GIFT_2:
				ret = WheelPieceType.GIFT_2;
				break;
			case PieceConfig.GIFT_3:
				ret = WheelPieceType.GIFT_3;
				break;
			case PieceConfig.GIFT_4:
				ret = WheelPieceType.GIFT_4;
				break;
			case PieceConfig.GIFT_5:
				ret = WheelPieceType.GIFT_5;
				break;
			case PieceConfig.GIFT_6:
				ret = WheelPieceType.GIFT_6;
				break;
			case PieceConfig.GIFT_7:
				ret = WheelPieceType.GIFT_7;
				break;
		}

		return ret;
	}
	bool init(List<PieceUrlModel> listPiece)
	{
		int width = 0;
		// frame circle                                                    
		CCSprite _imgFrameCircle = new CCSprite(GameResources._sPath_FrameCircle);
		ContentSize = _imgFrameCircle.ContentSize;
		_imgFrameCircle.Position = new CCPoint(ContentSize.Width / 2, ContentSize.Height / 2);
		AddChild(_imgFrameCircle, 2);
		// set attribute
		_imgFrameCircle.BlendFunc = CCBlendFunc.NonPremultiplied;
		_imgFrameCircle.Color = CCColor3B.White;
		_imgFrameCircle.IsAntialiased = true;

		// init board
		_pBoard = new CCLayerColor(CCColor4B.Transparent);
		_pBoard.IgnoreAnchorPointForPosition = false;
		AddChild(_pBoard, 10);

		// Integer division: 8 pieces give 45 and 7 give 51; an empty list throws
		// DivideByZeroException.
		_degreePie = 360 / listPiece.Count;

		WheelTempate templateType = WheelTempate.TEMPLATE_8_PIE;
		// Only exactly four pieces use the 4-piece art; every other count uses the 8-piece
		// template.
		if (listPiece.Count == 4)
		{
			templateType = WheelTempate.TEMPLATE_4_PIE;
		}

		// add pieces
		for (var i = 0; i < listPiece.Count; i++)
		{
			PieceUrlModel model = listPiece[i];
			var wheelPie = new WheelPiece(templateType, model, i + "");

			// A piece is anchored at its bottom center, so its height is the wheel radius and the
			// board is sized to twice that.
			width = (int)wheelPie.ContentSize.Height;

			if (i == 0)
			{
				_pBoard.ContentSize = new CCSize(width * 2, width * 2);
			}
			wheelPie.Position = new CCPoint(_pBoard.ContentSize.Width / 2, _pBoard.ContentSize.Height / 2);
			// Piece i is turned back by i slices, so a board angle of i times _degreePie brings it
			// to zero.
			wheelPie.Rotation = -_degreePie * i;

			wheelPie.Index = i;
			_pBoard.AddChild(wheelPie, 0);
			_listPieces.Add(wheelPie);
		}

		this.IgnoreAnchorPointForPosition = false;
		// The layer takes the board's size, so the frame and pointer are centered again on it.
		ContentSize = _pBoard.ContentSize;
		_pBoard.Position = new CCPoint(ContentSize.Width / 2, ContentSize.Height / 2);
		_imgFrameCircle.Position = new CCPoint(ContentSize.Width / 2, ContentSize.Height / 2);

		// narrow
		var _imgNarrow = new CCSprite(GameResources._sPath_Narrow);
		_imgNarrow.Position = new CCPoint(ContentSize.Width / 2, ContentSize.Height / 2 + 15);
		AddChild(_imgNarrow, 11);
		// set attribute
		_imgNarrow.BlendFunc = CCBlendFunc.NonPremultiplied;
		_imgNarrow.Color = CCColor3B.White;
		_imgNarrow.IsAntialiased = false;

		Schedule(this.update);


		return true;
	}

	/// <summary>
	/// Runs every frame; BEFORE_START has no case, so an idle wheel does nothing.
	/// </summary>
	private void update(float dt)
	{
		switch (_eState)
		{

			case WheelState.START:
				updatePieces(dt);
				break;
			case WheelState.FINISH:
				// _bFinished makes the focus effect run once per spin, although FINISH lasts many
				// frames.
				if (_bFinished == false)
				{
					_bFinished = true;
					onFocusPieceEffect();
				}
				onEffectFinish(dt);
				break;
			case WheelState.RESULT:
				updateResult(dt);
				break;
		}
	}
	private void updatePieces(float dt)
	{
		// Stopping is checked only after the final stretch is planned, and happens when the angle
		// is within 1 degree of the target.
		if (_bAllowStopRotate)
		{
			int tempRotation = ((int)_rotationTemp) % 360;
			if (tempRotation <= _fFinishRotate + 1 && tempRotation >= _fFinishRotate - 1)
			{
				_eState = WheelState.FINISH;
				CocosDenshion.CCSimpleAudioEngine.SharedEngine.StopBackgroundMusic(false);
				return;
			}
		}

		_fDeltaTime += dt;
		if (_fDeltaTime >= 1.0f)
		{
			_fDeltaTime = 0;
			_nTime--;
		}

		// At or below 150 degrees per second, plan the final stretch: the forward distance over
		// the current speed gives the time left, and the speed falls evenly toward 70 over that
		// many frames.
		if (_fVelocityRotate <= 150.0f)
		{
			if (_fFinishTime >= 0.7)
			{
				int tempRotation = ((int)_rotationTemp) % 360;
				int delta = (int)(_fFinishRotate - tempRotation);
				// If the target is behind, go round once more. Example: angle 140 and target 135
				// give -5, so 355 degrees remain, about 2.4 s at 150.
				if (delta <= 0)
				{
					delta += 360;
				}
				_fFinishTime = delta / _fVelocityRotate;
				int tempCount = (int)(_fFinishTime / dt);

				if (tempCount > 0)
					_fDeltaVelocity = (_fVelocityRotate - 70.0f) / tempCount;
				_bAllowStopRotate = true;
			}
			else
			{
				// Slowing stops near 70 degrees per second, so the wheel keeps turning until it
				// enters the target window.
				if (_fVelocityRotate >= 70.0f)
				{
					_fVelocityRotate -= _fDeltaVelocity;
				}
			}
		}
		else
		{
			// Fast phase: fixed drops per frame of 4, then 5, then 6, as the countdown goes from 2
			// to 1 to 0 and below.
			switch (_nTime)
			{
				case 1:
					_fVelocityRotate -= 5.0f;
					break;
				case 2:
					_fVelocityRotate -= 4.0f;
					break;
				default:

					_fVelocityRotate -= 6.0f;
					break;
			}
		}
		_rotationTemp += _fVelocityRotate * dt;
		_pBoard.Rotation = _rotationTemp;
	}

	bool _bShowWinEff;
	bool _bFirstResult;
	float _fTimeResult;

	void onEffectFinish(float dt)
	{
		_fDT_Light += dt;
		_fTimeFinishEffect += dt;
		// Every 0.1 s the winning piece swaps between shadow and light, which makes it blink.
		if (_fDT_Light >= 0.1f)
		{
			_pResultPieces.changeStatus();
			_fDT_Light = 0.0f;
		}
		if (_fTimeFinishEffect >= Constants.TIME_FINISH_EFFECT)
		{
			_eState = WheelState.RESULT;
			_pResultPieces.setLight(true);
			_pResultPieces.setShadow(false);
		}
	}

	void onFocusPieceEffect()
	{
		for (var i = 0; i < _listPieces.Count; i++)
		{
			var piece = _listPieces[i];
			// Turns the target angle back into a board index, the inverse of the calculation in
			// doRotate.
			var index = (int)((_fFinishRotate - _deltaRotation) / _degreePie);
			if (index == piece.Index)
			{
				piece.setShadow(false);
				piece.setLight(true);
				_pResultPieces = piece;
			}
			else
			{
				piece.setShadow(true);
				piece.setLight(false);
			}
		}
	}
	void updateResult(float dt)
	{
		_fTimeResult += dt;
		onWinEffect();

		// The wheel goes idle before onEndTurn is raised, so a handler may start a new spin.
		if (_fTimeResult >= Constants.TIME_RESULT)
		{
			_eState = WheelState.BEFORE_START;
			if (onEndTurn != null)
			{
				onEndTurn();
			}
			// doRotate clears _bFirstResult, so in that case every piece loses its light and
			// shadow.
			if (_bFirstResult == false)
			{
				for (var i = 0; i < _listPieces.Count; i++)
				{
					var piece = _listPieces[i];
					piece.setShadow(false);
					piece.setLight(false);
				}
			}
		}

	}
	void resetStateWheel()
	{
		for (var i = 0; i < _listPieces.Count; i++)
		{
			var piece = _listPieces[i];
			piece.setShadow(false);
			piece.setLight(false);
		}
	}
	/// <summary>
	/// Only marks the win effect as shown; doRotate clears the mark for the next spin.
	/// </summary>
	void onWinEffect()
	{
		if (_bShowWinEff == false)
		{
			_bShowWinEff = true;
		}


	}

}
}
