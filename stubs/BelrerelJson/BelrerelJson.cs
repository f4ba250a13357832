// Stand-in of the maker's Belrerel Json, served as CJUpdate/1.0.3.dll: its one class is what the toolbox creates
// when it loads the installed Assets/Belrerel/CustomUnits/BelrerelJson.dll.
using System;

namespace Belrerel {

    public class BelrerelJson {
        public BelrerelJson() {
            Console.WriteLine("BelrerelJson loaded");
        }
    }
}
