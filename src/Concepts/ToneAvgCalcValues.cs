/*
 * Carries two values per ear as 16-bit integers. Each starts at NOAH_UNDEF_INT, so a value that is
 * never assigned reads as that undefined marker.
 */
using System;
using System.Windows;

namespace VelveNix.BusinessLogic.Concepts
{
    public class ToneAvgCalcValues
    {
        public const short NOAH_UNDEF_INT = -32767;
        private Int16 _leftEar1 = NOAH_UNDEF_INT;
        private Int16 _leftEar2 = NOAH_UNDEF_INT;
        private Int16 _rightEar1 = NOAH_UNDEF_INT;
        private Int16 _rightEar2 = NOAH_UNDEF_INT;
        public ToneAvgCalcValues()
        {
        }
        public Int16 LeftEar1 { get { return _leftEar1; } set { _leftEar1 = value; } }
        public Int16 LeftEar2 { get { return _leftEar2; } set { _leftEar2 = value; } }
        public Int16 RightEar1 { get { return _rightEar1; } set { _rightEar1 = value; } }
        public Int16 RightEar2 { get { return _rightEar2; } set { _rightEar2 = value; } }
    }
}
