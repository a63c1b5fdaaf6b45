/*
 * Holds three integers for a preset's device settings. wPlan.ReadPlanXML sets PhotoModel from the
 * Dev element's PhotoModel attribute and uses 0 when it is missing or not numeric.
 */
using System.Windows;

namespace CamScan
{
    public class DevInfo
    {
        private int curDev;
        private int curRes;
        private int photoModel;
        public int CurDev
        {
            get
            {
                return curDev;
            }
            set
            {
                curDev = value;
            }
        }
        public int CurRes
        {
            get
            {
                return curRes;
            }
            set
            {
                curRes = value;
            }
        }
        public int PhotoModel
        {
            get
            {
                return photoModel;
            }
            set
            {
                photoModel = value;
            }
        }
    }
}
