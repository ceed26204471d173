/*
 * Maps values of one input variable to output strings through an ordered list of input/output
 * pairs. Each pair can be flagged to ignore commands, and DefaultValue starts as Unknown.
 */
using System.Collections.Generic;

namespace AlveMex.Data
{
    public class RemappedVariable : InternalVariable, IInputVariable
    {
        public List<Mapping> Mappings { get; set; }
        public string DefaultValue { get; set; }
        public BaseDeviceVariable InputVariable { get; }

        public RemappedVariable(BaseDeviceVariable inputVariable)
        {
            InputVariable = inputVariable;
            Mappings = new List<Mapping>();
            DefaultValue = "Unknown";
        }

        /// <summary>
        /// Same as the three-argument overload with ignoreCommand set to false. It appends without
        /// checking for an existing Input, so duplicate inputs are kept in insertion order.
        /// </summary>
        public void AddMapping(string input, string output)
        {
            Mappings.Add(new Mapping(input, output, false));
        }

        public void AddMapping(string input, string output, bool ignoreCommand)
        {
            Mappings.Add(new Mapping(input, output, ignoreCommand));
        }

        public class Mapping
        {
            public string Input { get; set; }
            public string Output { get; set; }

            public bool IgnoreCommand { get; set; }

            /// <summary>
            /// Internal, so code outside this assembly can create new mappings only through
            /// AddMapping.
            /// </summary>
            internal Mapping(string input, string output, bool ignoreCommand)
            {
                Input = input;
                Output = output;
                IgnoreCommand = ignoreCommand;
            }
        }
    }
}
