/*
 * Plain holder for a preset's recognition settings. wPlan.ReadPlanXML sets RcoType, PassportType
 * and OcrType from the RI element's attributes, and resets all three to 0 if any of them is
 * missing or not a number. IsOpenResult is not read there and keeps its default of 0.
 */
using System.Windows;

namespace CamScan
{
    public class RcoInfo
    {
        private int _rcotype;
        private int _passporttype;
        private int ocrtype;
        private int _isOpenResult;
        public int RcoType
        {
            get
            {
                return _rcotype;
            }
            set
            {
                _rcotype = value;
            }
        }

        public int PassportType
        {
            get
            {
                return _passporttype;
            }
            set
            {
                _passporttype = value;
            }
        }

        public int OcrType
        {
            get
            {
                return ocrtype;
            }
            set
            {
                ocrtype = value;
            }
        }
        public int IsOpenResult
        {
            get
            {
                return _isOpenResult;
            }
            set
            {
                _isOpenResult = value;
            }
        }
    }
}
