/*
 * Styles chart points from a condition script evaluated against feed.d() for each point. The first
 * result fixes the mode for the instance: an integer switches to collecting integer indexes into a
 * list passed to feed.a, and anything else creates one shared default PointAttributes. In boolean
 * mode a true result assigns errorMark to the point, while any other result, including text that
 * doesn't parse, assigns the default.
 */
using System.Management.Automation;
using DravoTec.WinForms;
using System.Collections.Generic;

namespace ValnoVo.Commands
{
    internal class PointStyleEvaluator
    {
        PointAttributes errorMark;
        PointAttributes pointAttributes;
        PowerShellHelper.RawScriptInvoker processor;
        bool firstTime = true;
        bool isIndex = false;
        List<int> indexer;

        internal PointStyleEvaluator(ScriptBlock condition, PointAttributes errorMark, NavigationState pshellSources)
        {
            this.errorMark = errorMark;
            firstTime = true;
            processor = new PowerShellHelper.RawScriptInvoker(condition);
        }

        public void Evaluate(object sender, ChartDataFeed feed)
        {
            object conditionValue = processor.Invoke(feed.d());
            if (firstTime)
            {
                firstTime = false;
                PSObject p = conditionValue as PSObject;
                if(p != null)
                {
                    isIndex = p.BaseObject is int;     
                }
                if (isIndex)
                {
                    indexer = new List<int>();
                    feed.a(indexer);
                }
                else
                { 
                    pointAttributes = new PointAttributes();
                }
            }

            string condVal = (conditionValue == null) ? null : conditionValue.ToString();
            if (isIndex)
            {
                int val;
                // In index mode, results that don't parse as integers are skipped.
                if (int.TryParse(condVal, out val))
                {
                    indexer.Add(val);
                    return;
                }
            }
            else
            {
                bool val;
                if (bool.TryParse(condVal, out val))
                {
                    if (val)
                    {
                        feed.g()[0, feed.e()] = errorMark;
                        return;
                    }
                }
                feed.g()[0, feed.e()] = pointAttributes;
            }
        }
    }
}
