/*
 * Pairs a button type with its state for one button command.
 */
namespace NemoVideoWindow
{
    public class BtnCommandParam
    {
        public BtnType btn;
        public BtnStatus btnStatus;
    }
}
