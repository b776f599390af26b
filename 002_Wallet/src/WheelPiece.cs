/*
 * Draws one slice of the wheel: a tinted template sprite, an icon placeholder, and overlay copies
 * used as shadow and light. The constructor starts a download of the slice's icon. The reply is
 * stored by a task continuation, and a check scheduled on the node every 0.05 s picks it up,
 * replaces the icon texture and scales it to the configured size. LuckySpin sets Index and
 * switches the overlays through setShadow, setLight and changeStatus.
 */
using System;
using System.Net.Http;
using CocosSharp;
using Wallet;
using Wallet.ViewModels;

namespace Wallet
{
public class WheelPiece : CCSprite
{
	// controll light
	bool _bLightOff;
	// Show shadow pie
	CCSprite _pImgShadow;
	// Show ligh pie
	CCSprite _pImgLight;
	private CCSprite pieces;
	int _nIndex;
	WheelPieceType _ePieceType;
	PieceUrlModel _pieceUrlModel;
	private CCSprite sprIcon;
	WheelTempate _templateType;
	private bool isLoadedIamge;
	private byte[] imageBytes;

	public WheelPiece(WheelTempate templateType, PieceUrlModel model, string content)
	{
		_templateType = templateType;
		// The template path is also used for the shadow and light overlays, so they match the
		// slice shape.
		switch (templateType)
		{
			case WheelTempate.TEMPLATE_4_PIE:
				this._path = GameResources._sPath_Template_4_Pie;
				this.Texture = new CCTexture2D(GameResources._sPath_Template_4_Pie);
				break;
			case WheelTempate.TEMPLATE_8_PIE:
				this._path = GameResources._sPath_Template_8_Pie;
				this.Texture = new CCTexture2D(GameResources._sPath_Template_8_Pie);
				break;
		}

		_bLightOff = false;
		_pImgShadow = null;
		_pImgLight = null;

		_content = content;
		_ePieceType = model.Type;
		_pieceUrlModel = model;
		// pic
		pieces = new CCSprite(_path);
		pieces.Position = new CCPoint(pieces.ContentSize.Width / 2, pieces.ContentSize.Height / 2);
		this.AddChild(pieces, 0);
		// set attribute
		pieces.BlendFunc = CCBlendFunc.NonPremultiplied;
		pieces.Color = CCColor3B.White;
		pieces.IsAntialiased = true;

		try
		{
			// Tints the slice with the model's color; on failure the error is reported and the
			// slice stays white.
			pieces.Color = new CCColor3B(model.GetBgRed(), model.GetBgGreen(), model.GetBgBlue());
		}
		catch (Exception e)
		{
			App.Instance.ExceptionReportModel.StackTrace= e.StackTrace;
			App.Instance.ExceptionReportModel.ExceptionMessage= e.Message;
			App.Instance.SendExceptionReport();
		}

		sprIcon = new CCSprite(GameResources._sPath_Icon_Template);
		// Icon height is YPositionPercent of the slice height, so 50 puts it halfway up.
		sprIcon.Position = new CCPoint(this.ContentSize.Width / 2, ContentSize.Height * GameDataManager.GetInstance().YPositionPercent / 100);
		this.AddChild(sprIcon, 0);
		// set attribute
		sprIcon.BlendFunc = CCBlendFunc.NonPremultiplied;
		sprIcon.Color = CCColor3B.White;
		sprIcon.IsAntialiased = true;
		// A bottom-center anchor makes the slice rotate about the wheel center.
		this.AnchorPoint = new CCPoint(0.5f, 0);
		// content
		var label = new CCLabel(content, "Arial", 30, CCLabelFormat.SystemFont);
		label.Position = new CCPoint(pieces.ContentSize.Width / 2, pieces.ContentSize.Height - label.ContentSize.Height / 2 - 10);

		pieces.AddChild(label, 1);
		// The content label is created but kept hidden.
		label.Visible = false;

		LoadSpriteFromUrl(model.URL);

		// For Shadow
		_pImgShadow = new CCSprite(this._path);
		_pImgShadow.Position = pieces.Position;
		this.AddChild(_pImgShadow, 0);
		// set attribute
		_pImgShadow.Color = CCColor3B.Black;
		_pImgShadow.Opacity = 150;

		// For light
		_pImgLight = new CCSprite(this._path);
		_pImgLight.Position = pieces.Position;
		this.AddChild(_pImgLight, 0);
		// set attribute
		_pImgLight.Color = CCColor3B.Yellow;
		_pImgLight.Opacity = 150;

		// On default
		setShadow(false);
		setLight(false);
	}

	public int Index
	{
		get
		{
			return _nIndex;
		}
		set
		{
			_nIndex = value;
		}
	}
	public WheelPieceType PieceType
	{
		get
		{
			return _ePieceType;
		}
		set
		{
			_ePieceType = value;
		}
	}


	string _path = "";
	string _content = "";

	/// <summary>
	/// Field initializers run before the constructor body, so these read the singleton before any
	/// icon is loaded.
	/// </summary>
	int iconWidth = GameDataManager.GetInstance().IconWidth;
	int iconHeight = GameDataManager.GetInstance().IconHeight;


	/// <summary>
	/// Polls the flag set by the download continuation and builds the texture here, in the node's
	/// scheduled callback.
	/// </summary>
	private void CheckLoadImage(float dt)
	{
		if (isLoadedIamge) {
			Unschedule(CheckLoadImage);
			UpdateSprite (imageBytes);
		}

	}

	private void UpdateSprite(byte[] _imageBytes)
	{
		var dummyData2 = _imageBytes;
		var texure2D = new CCTexture2D(dummyData2, CCSurfaceFormat.Color, false);
		sprIcon.Texture = texure2D;
		float rate = 1;
		// Icons on 8-piece slices are 25% larger. Example: width 80 with a 160-pixel texture gives
		// 80 * 1.25 / 160 = 0.625.
		if (_templateType == WheelTempate.TEMPLATE_8_PIE)
		{
			rate = 1.25f;
		}
		sprIcon.ScaleX = this.iconWidth * rate / sprIcon.ContentSize.Width;
		sprIcon.ScaleY = this.iconHeight * rate / sprIcon.ContentSize.Height;
	}

	void LoadSpriteFromUrl(string url)
	{
		var client = new HttpClient();
		// The continuation only stores the bytes and sets the flag; reading Result on a failed
		// request throws, and the error is reported.
		client.GetByteArrayAsync(url).ContinueWith((requestTask) =>
		{
			try {
				imageBytes= requestTask.Result;
				isLoadedIamge = true;
			}
			catch(Exception ex) {
				App.Instance.ExceptionReportModel.StackTrace= ex.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage= ex.Message;
				App.Instance.SendExceptionReport();
			}
		});
		Schedule(CheckLoadImage, 0.05f);
	}

	public void setShadow(bool bShadow)
	{
		_pImgShadow.Visible = bShadow;
	}
	public void setLight(bool bLight)
	{
		_pImgLight.Visible = bLight;
	}
	/// <summary>
	/// Flips between shadow and light; the first call after construction shows the shadow.
	/// </summary>
	public void changeStatus()
	{
		_bLightOff = !_bLightOff;
		if (_bLightOff)
		{
			_pImgShadow.Visible = true;
			_pImgLight.Visible = false;
		}
		else
		{
			_pImgShadow.Visible = false;
			_pImgLight.Visible = true;

		}
	}
}
}
