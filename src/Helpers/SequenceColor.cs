/*
 * Twenty-two shades numbered 0 (LightRed) to 21 (Black) in declaration order; inserting or
 * reordering members changes those numbers.
 */
namespace ZenvoLix.Helpers;

internal enum SequenceColor
{
    LightRed,
    Red, 
    DarkRed,
    LightOrange,
    Orange,
    DarkOrange, 
    LightYellow,
    Yellow, 
    DarkYellow, 
    LightGreen, 
    Green, 
    DarkGreen, 
    LightBlue,  
    Blue,
    DarkBlue,
    LightIndego,
    Indego, 
    DarkViolet,
    LightGray,
    Gray, 
    DarkGray,
    Black
}
