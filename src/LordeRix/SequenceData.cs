/*
 * Holds the step data list for a sequence. LoadFromFile fills one by parsing a JSON asset with
 * JsonUtils.
 */
using System.Collections.Generic;

namespace LordeRix {
    public class SequenceData {
        public List<SequenceStepData> StepsList;

        public SequenceData() {
            StepsList = new List<SequenceStepData>();
        }

        public static SequenceData LoadFromFile(string in_fileName) {
            var temp = JsonUtils.ParseJsonFileFromAsset<SequenceData>(in_fileName);
            return temp;
        }
    }
}
