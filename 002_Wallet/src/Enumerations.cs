/*
 * Declares wheel-related enums numbered implicitly from zero; WheelPieceType and PieceConfig share
 * the same eight names, so GIFT_1 is 0 in both.
 */
namespace Wallet
{
public enum WheelPieceType {
	GIFT_1,
	GIFT_2,
	GIFT_3,
	GIFT_4,
	GIFT_5,
	GIFT_6,
	GIFT_7,
	GIFT_8
}

public enum WheelState {
	BEFORE_START,
	START,
	FINISH,
	RESULT
}

public enum PieceConfig {
	GIFT_1,
	GIFT_2,
	GIFT_3,
	GIFT_4,
	GIFT_5,
	GIFT_6,
	GIFT_7,
	GIFT_8
}

public enum WheelTempate {
	TEMPLATE_4_PIE,
	TEMPLATE_8_PIE
}

public enum LightState 
{
	OFF,
	LIGHT_WEAK,
	LIGHT_NORMAL,
	LIGHT_HARD
}
}
