/*
 * Named cases stored in Common.Data.EscSender; UnitsHandler sets User there.
 */
namespace DWGRCS.Common
{
public enum EscSender
  {
    User,
    ApplyButton,
    Close,
    RadioButton,       
    SelectBlocksButton,
    SelectFamily,
    SelectListOn,
    SelectListOff,
  }
}
