/*
 * Byte-backed enum of two button identifiers, neither with a description attribute.
 */
using Telvonex.OptimizerCommon.Util;

namespace Telvonex.GardeDex.UI {
	enum EnumButtons : byte {
		OpenButton,
		OpenExtendedButton
	}
}
