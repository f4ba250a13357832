// Stand-in of Bolt (visual scripting) with only the members the project calls: flow machines, their macros,
// their variables, and the menu item Tools/Bolt/Build Unit Options.
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace Bolt {

    public class FlowMacro : ScriptableObject {
    }

    public class FlowNest {
        public FlowMacro macro;
    }

    public class FlowMachine : MonoBehaviour {
        public FlowNest nest = new FlowNest();
    }

    public class VariableDeclarations : Dictionary<string, string> {
    }

    public class Variables : MonoBehaviour {
        public VariableDeclarations declarations = new VariableDeclarations();
    }

    public class UnitOptions {
        [MenuItem("Tools/Bolt/Build Unit Options")]
        static void BuildUnitOptions() {
            Console.WriteLine("Unit options built");
        }
    }
}
