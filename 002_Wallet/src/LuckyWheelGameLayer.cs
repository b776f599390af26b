/*
 * Builds and runs the spin-wheel game screen in CocosSharp. When added to a scene, it lays out a
 * background, the wheel, a frame and shadow below it, a header showing the remaining spins, a help
 * icon and a styled spin button. One touch listener checks at touch-began whether an active
 * control was hit and at touch-ended which control was released. A spin press picks a random
 * piece, starts the wheel and lowers the count. When the wheel reports the end of its turn, the
 * layer re-enables the button and shows a win or lose dialog. SetConfig should run before the
 * layer is added, because AddedToScene reads its button color and spin count.
 */
using CocosSharp;
using System;
using Wallet.Helpers;

namespace Wallet
{
    public class LuckyWheelGameLayer : CCLayer
    {
        /// <summary>
        /// True from an accepted spin press until the wheel's end-of-turn callback, and blocks a
        /// second spin meanwhile.
        /// </summary>
        private bool isRotating;
        /// <summary>
        /// Both scale fields stay 1.0 in this code, so the wheel is scaled through MIN of them.
        /// </summary>
        private float _mScaleX = 1.0f;
        private float _mScaleY = 1.0f;
        /// <summary>
        /// Number of spins left, 5 until SetConfig replaces it. At 0 no spin starts, and the button
        /// stays greyed after the last turn.
        /// </summary>
        private int numberSpin = 5;
        private LuckySpin _pLuckySpin;
        /// <summary>
        /// Flat rectangle spin button. It is hidden at setup and is hit-tested only while visible.
        /// </summary>
        private CCDrawNode drawNode;
        /// <summary>
        /// Grey copy of the rectangle button, drawn one level above it and also hidden at setup.
        /// </summary>
        private CCDrawNode drawNodeDisable;
        private CCLabel lbTimes;
        private CCColor4B colorBtn = GameDataManager.GetInstance().ButtonBackgroundColor4B;
        private CCSprite sprIconHelp;
        private GameViewModel _gameViewModel;
        private CCSprite btnSprite;
        /// <summary>
        /// Semi-transparent white overlay on btnSprite, shown while spinning is disabled.
        /// </summary>
        private CCSprite btnDisableSprite;
        /// <summary>
        /// Set while btnSprite is enlarged by a press, so that a release off every control can
        /// shrink it back.
        /// </summary>
        private bool isTouchSpinBtn;
        /// <summary>
        /// Checked at touch-began for the sprite button. It is cleared during a spin and after the
        /// final spin.
        /// </summary>
        private bool isEnableSpinBtn;

        public LuckyWheelGameLayer()
        {
        }

        public void SetConfig(int _numberSpin, CCColor4B _clrButton, GameViewModel gameViewModel)
        {
            numberSpin = _numberSpin;
            colorBtn = _clrButton;

            _gameViewModel = gameViewModel;
        }

        /// <summary>
        /// Runs once the layer has its ContentSize, because every position below derives from it.
        /// The z-order puts the background at 0, the rectangle buttons and header at 2 to 3, the
        /// sprite button at 4, the wheel at 10 and the spin label at 100.
        /// </summary>
        protected override void AddedToScene()
        {
            base.AddedToScene();

            CCLayerColor bgLayerColor = new CCLayerColor(GameDataManager.GetInstance().BackgroundColor4B);
            AddChild(bgLayerColor, 0);

            // The wheel gets its pieces from ListPieceUrlModel, and the same list's Count bounds
            // the random piece index chosen on a spin.
            _pLuckySpin = LuckySpin.create(GameDataManager.GetInstance().ListPieceUrlModel);

            _pLuckySpin.Position = new CCPoint(ContentSize.Width / 2, ContentSize.Height / 2);

            // The wheel calls back here when a rotation finishes, which is the only place the
            // button is re-enabled after a spin.
            _pLuckySpin.onEndTurn = callBackOnEndTurn;
            AddChild(_pLuckySpin, 10);
            _pLuckySpin.Scale = MIN(_mScaleX, _mScaleY);
            var touchListener = new CCEventListenerTouchOneByOne();
            // Swallowing keeps a touch accepted in onTouchBegan from reaching other listeners.
            touchListener.IsSwallowTouches = true;
            touchListener.OnTouchBegan = onTouchBegan;
            touchListener.OnTouchEnded = onTouchEnded;

            drawNode = new CCDrawNode();

            // The rectangle spans 80% of the width and a twelfth of the height, placed 10% from
            // the left and 30 points up. On a 1000×1200 layer it is 800×100 at (100, 30).
            CCRect rect = new CCRect(0, 0, ContentSize.Width / 10 * 8, ContentSize.Height / 12);
            drawNode.DrawRect(rect, colorBtn);
            drawNode.Position = new CCPoint(ContentSize.Width / 10, 30);

            AddChild(drawNode, 2);
            // The same listener object is also added to sprIconHelp, and its handlers test every
            // control themselves.
            drawNode.AddEventListener(touchListener);
            drawNode.Visible = false;

            var label = new CCLabel(GameDataManager.GetInstance().SpinButton.Text, "Arial", 40, CCLabelFormat.SystemFont);
            label.Color = GameDataManager.GetInstance().ButtonTextColor;
            label.Position = new CCPoint(drawNode.ContentSize.Width / 2, drawNode.ContentSize.Height / 2);

            drawNode.AddChild(label);

            drawNodeDisable = new CCDrawNode();

            drawNodeDisable.DrawRect(rect, CCColor4B.Gray);
            drawNodeDisable.Position = new CCPoint(ContentSize.Width / 10, 30);

            AddChild(drawNodeDisable, 3);
            drawNodeDisable.Visible = false;
            var label2 = new CCLabel(GameDataManager.GetInstance().SpinButton.Text, "Arial", 40, CCLabelFormat.SystemFont);
            label2.Color = GameDataManager.GetInstance().ButtonTextColor;
            label2.Position = new CCPoint(drawNodeDisable.ContentSize.Width / 2, drawNodeDisable.ContentSize.Height / 2);
            drawNodeDisable.AddChild(label2);

            var spriteBg = new CCSprite(GameResources._sPath_FrameHolder, null);
            // The frame sits two thirds of its own height below the layer's centre, and the shadow
            // uses the same point.
            spriteBg.Position = new CCPoint(ContentSize.Width / 2, ContentSize.Height / 2 - (spriteBg.ContentSize.Height / 3 * 2));

            AddChild(spriteBg, 3);
            spriteBg.BlendFunc = CCBlendFunc.NonPremultiplied;
            spriteBg.Color = new CCColor3B(255, 255, 255);
            spriteBg.IsAntialiased = true;

            var spriteShadow = new CCSprite(GameResources._sPath_Shadow, null);
            spriteShadow.Position = new CCPoint(ContentSize.Width / 2, ContentSize.Height / 2 - (spriteBg.ContentSize.Height / 3 * 2));

            AddChild(spriteShadow, 2);
            spriteShadow.BlendFunc = CCBlendFunc.NonPremultiplied;
            spriteShadow.Color = new CCColor3B(255, 255, 255);
            spriteShadow.IsAntialiased = false;

            // Lifts the wheel so that its centre is one frame height above the frame's centre.
            _pLuckySpin.PositionY = spriteBg.PositionY + spriteBg.ContentSize.Height;

            // Outline is kept as the fallback when Style matches none of the four values.
            var spriteName = GameResources._sPath_Btn_Template_2;
            switch (GameDataManager.GetInstance().SpinButton.Style)
            {
                case (int)(SpinButtonStyle.SOLID):
                    spriteName = GameResources._sPath_Btn_Template_1;
                    break;
                case (int)SpinButtonStyle.OUTLINE:
                    spriteName = GameResources._sPath_Btn_Template_2;
                    break;
                case (int)SpinButtonStyle.SOLID_WITH_CURVE:
                    spriteName = GameResources._sPath_Btn_Template_3;
                    break;
                case (int)SpinButtonStyle.OUTLINE_WITH_CURVE:
                    spriteName = GameResources._sPath_Btn_Template_4;
                    break;
            }

            btnSprite = new CCSprite(spriteName, null);
            btnSprite.Scale = 0.5f;
            // At scale 0.5 a texture 200 high is 100 high on screen, so the centre sits at y = 75,
            // three quarters of the scaled height.
            btnSprite.Position = new CCPoint(ContentSize.Width / 2, btnSprite.ScaledContentSize.Height / 4 * 3);
            AddChild(btnSprite, 4);
            btnSprite.Color = GameDataManager.GetInstance().ButtonBackgroundColor3B;

            var label3 = new CCLabel(GameDataManager.GetInstance().SpinButton.Text, "Arial", 80, CCLabelFormat.SystemFont);
            label3.Color = new CCColor3B(255, 255, 255);
            label3.Position = new CCPoint(btnSprite.ContentSize.Width / 2, btnSprite.ContentSize.Height / 2 + 10);
            btnSprite.AddChild(label3);

            // The overlay reuses the button texture and is centred inside btnSprite as a child, so
            // it covers the button and scales with it.
            btnDisableSprite = new CCSprite(btnSprite.Texture, null, false);
            btnDisableSprite.Position = new CCPoint(btnSprite.ContentSize.Width / 2, btnSprite.ContentSize.Height / 2);
            btnSprite.AddChild(btnDisableSprite, 4);
            btnDisableSprite.Color = new CCColor3B(255, 255, 255);
            btnDisableSprite.Opacity = 200;
            btnDisableSprite.Visible = false;

            // This placeholder only sizes the label for the position set next, and
            // ShowTextNumberSpin then replaces the text with the real count.
            lbTimes = new CCLabel("You have x more spins", "Arial", 32, CCLabelFormat.SystemFont);
            lbTimes.Color = GameDataManager.GetInstance().HeaderTextColor;
            lbTimes.Position = new CCPoint(ContentSize.Width / 2, ContentSize.Height - lbTimes.ContentSize.Height / 4 * 3);
            AddChild(lbTimes, 100);
            ShowTextNumberSpin();

            CCDrawNode drawNodeGameName = new CCDrawNode();
            // The header band is one and a half label heights tall, anchored at its bottom-left
            // and pinned to the top edge.
            CCRect rect2 = new CCRect(0, 0, ContentSize.Width, lbTimes.ContentSize.Height / 2 * 3);

            drawNodeGameName.DrawRect(rect2, GameDataManager.GetInstance().HeaderBackgroundColor);
            drawNodeGameName.AnchorPoint = new CCPoint(0, 0);

            AddChild(drawNodeGameName, 2);

            drawNodeGameName.Position = new CCPoint(0, ContentSize.Height - rect2.Size.Height);

            sprIconHelp = new CCSprite(GameResources._sPath_IconHelp, null);

            // The help icon is inset three quarters of its width from the right and three quarters
            // of its height below the header's bottom edge.
            sprIconHelp.Position = new CCPoint(ContentSize.Width - sprIconHelp.ContentSize.Width * 3 / 4,
                drawNodeGameName.PositionY - sprIconHelp.ContentSize.Height * 3 / 4);

            AddChild(sprIconHelp, 2);
            sprIconHelp.AddEventListener(touchListener);

            // Starts with the sprite button enabled and its grey overlay hidden.
            EnableSpinBtn(true);
        }

        /// <summary>
        /// Called once per accepted spin, after the wheel starts. It refreshes the label only while
        /// the count stays at 0 or above.
        /// </summary>
        public void SubractSpin()
        {
            numberSpin--;
            if (numberSpin >= 0)
            {
                ShowTextNumberSpin();
            }
        }

        private void ShowTextNumberSpin()
        {
            lbTimes.Text = "You have " + numberSpin.ToString() + " more spins.";
        }

        /// <summary>
        /// Converts the touch to world space and tests, in order, the visible rectangle button, the
        /// help icon's enlarged area and the enabled sprite button. Only a hit on the sprite button
        /// enlarges it, as press feedback.
        /// </summary>
        public bool IsTouchInside(CCTouch touch)
        {
            CCPoint startLocation = touch.Location;
            startLocation = base.ConvertToWorldspace(startLocation);

            CCRect rect = new CCRect(drawNode.PositionX, drawNode.PositionY,
                drawNode.PositionX + drawNode.ContentSize.Width,
                drawNode.PositionY + drawNode.ContentSize.Height);

            // The help area is twice the icon size, shifted 1.5 icon sizes left and down. A 40×40
            // icon at (900, 1000) gives 80×80 starting at (840, 940).
            CCRect rect2 = new CCRect(sprIconHelp.PositionX - sprIconHelp.ContentSize.Width / 2 * 3,
                sprIconHelp.PositionY - sprIconHelp.ContentSize.Height / 2 * 3,
                sprIconHelp.ContentSize.Width * 2, sprIconHelp.ContentSize.Height * 2);

            // The sprite button's area is its scaled bounds centred on its position, so it follows
            // the pressed scale.
            CCRect rect3 = new CCRect(btnSprite.PositionX - btnSprite.ScaledContentSize.Width / 2,
                btnSprite.PositionY - btnSprite.ScaledContentSize.Height / 2,
                btnSprite.ScaledContentSize.Width, btnSprite.ScaledContentSize.Height);

            if (drawNode.Visible &&
                rect.ContainsPoint(startLocation))
            {
                return true;
            }
            else if (sprIconHelp.Visible &&
                    rect2.ContainsPoint(startLocation))
            {
                return true;
            }
            else if (isEnableSpinBtn && btnSprite.Visible &&
                rect3.ContainsPoint(startLocation))
            {
                EnableZoomSpinBtn(true);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs the same three tests on release but reports which control was hit. The sprite
        /// button is not gated on isEnableSpinBtn here, so onTouchEnded decides whether a spin
        /// starts. A release on it shrinks it back.
        /// </summary>
        public ButtonType IsTouchInside_Ended(CCTouch touch)
        {
            CCPoint startLocation = touch.Location;
            startLocation = base.ConvertToWorldspace(startLocation);

            CCRect rect = new CCRect(drawNode.PositionX, drawNode.PositionY,
                drawNode.PositionX + drawNode.ContentSize.Width,
                drawNode.PositionY + drawNode.ContentSize.Height);

            CCRect rect2 = new CCRect(sprIconHelp.PositionX - sprIconHelp.ContentSize.Width / 2 * 3,
                sprIconHelp.PositionY - sprIconHelp.ContentSize.Height / 2 * 3,
                sprIconHelp.ContentSize.Width * 2, sprIconHelp.ContentSize.Height * 2);

            CCRect rect3 = new CCRect(btnSprite.PositionX - btnSprite.ScaledContentSize.Width / 2,
               btnSprite.PositionY - btnSprite.ScaledContentSize.Height / 2,
               btnSprite.ScaledContentSize.Width, btnSprite.ScaledContentSize.Height);

            if (drawNode.Visible &&
                rect.ContainsPoint(startLocation))
            {                
                return ButtonType.BUTTON_SPIN;
            }

            if (sprIconHelp.Visible &&
                    rect2.ContainsPoint(startLocation))
            {
                return ButtonType.BUTTON_HELP;
            }

            if (btnSprite.Visible &&
                rect3.ContainsPoint(startLocation))
            {
                EnableZoomSpinBtn(false);
                return ButtonType.BUTTON_SPIN;
            }

            return ButtonType.BUTTON_DEFAULT;
        }

        private bool onTouchBegan(CCTouch pTouch, CCEvent touchEvent)
        {
            if (!IsTouchInside(pTouch))
            {
                return false;
            }

            return true;
        }

        private void onTouchEnded(CCTouch pTouch, CCEvent touchEvent)
        {
            ButtonType type = IsTouchInside_Ended(pTouch);


            switch (type)
            {
                case ButtonType.BUTTON_SPIN:
                    // Ignored while a turn is running or no spins remain. Otherwise the button is
                    // disabled first, and callBackOnEndTurn re-enables it.
                    if (!isRotating && numberSpin > 0)
                    {
                        EnableSpinBtn(false);
                        isRotating = true;
                        // The index is a non-negative random int modulo the piece count, cast to
                        // PieceConfig. With 7 pieces it is 0 to 6, and a count of 0 makes the
                        // modulo throw.
                        var pieceConfig = (PieceConfig)(new Random().Next() % GameDataManager.GetInstance().ListPieceUrlModel.Count);

                        _pLuckySpin.doRotate(pieceConfig);

                        SubractSpin();
                    }
                    break;

                case ButtonType.BUTTON_HELP:

                    _gameViewModel.ShowDialogHowToPlay(
                        GameDataManager.GetInstance().HowToPlayText,
                        GameDataManager.GetInstance().TermAndConditionText);

                    break;

                case ButtonType.BUTTON_DEFAULT:
                    // A press that began on the sprite button and ended off every control only
                    // undoes the enlargement.
                    if (isTouchSpinBtn)
                    {
                        EnableZoomSpinBtn(false);
                    }
                    break;
            }



        }

        /// <summary>
        /// Returns scaleX as passed and does not read scaleY.
        /// </summary>
        private float MIN(float scaleX, float scaleY)
        {
            return scaleX;
        }

        /// <summary>
        /// Keeps the button disabled once numberSpin is 0 and otherwise re-enables it. It then
        /// clears isRotating and picks the dialog by new Random().Next() % 2: 0 shows won and 1
        /// shows lost.
        /// </summary>
        private void callBackOnEndTurn()
        {
            if (numberSpin == 0)
            {
                EnableSpinBtn(false);
            }
            else
            {
                EnableSpinBtn(true);
            }

            isRotating = false;

            var random = new Random().Next() % 2;

            if (random == 0)
            {
                _gameViewModel.ShowDialogSuccess(Message.GameWon);
            }
            else
            {
                _gameViewModel.ShowDialogFailed(Message.GameLose);
            }
        }

        /// <summary>
        /// Each call changes both scale axes by 0.02, for example 0.5 to 0.52. Because the step is
        /// relative, the scale returns to 0.5 only when grow and shrink calls pair up.
        /// </summary>
        private void EnableZoomSpinBtn(bool isZoomEnable)
        {
            if (isZoomEnable)
            {
                btnSprite.ScaleX += 0.02f;
                btnSprite.ScaleY += 0.02f;
                isTouchSpinBtn = true;
            }
            else
            {
                btnSprite.ScaleX -= 0.02f;
                btnSprite.ScaleY -= 0.02f;
                isTouchSpinBtn = false;
            }
        }

        /// <summary>
        /// Shows the grey overlay when disabling and records the state that touch-began checks.
        /// </summary>
        private void EnableSpinBtn(bool isEnableBtn)
        {
            if (isEnableBtn)
            {
                btnDisableSprite.Visible = false;
            }
            else
            {
                btnDisableSprite.Visible = true;
            }

            isEnableSpinBtn = isEnableBtn;
        }
    }
}
