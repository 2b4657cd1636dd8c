// Loads the library in Node.js, runs its start and prints as indented JSON the element tree of the window
// named on the command line: node example/start.js <window name>
const path = require('path');
const dotnet = require(process.platform === 'win32' ? 'node-api-dotnet/net472' : 'node-api-dotnet/net10.0');

// .NET on Linux lacks the .NET Framework's Accessibility assembly, which FlaUI.UIA3's pattern library names;
// Mono's copy serves it there.
if (process.platform !== 'win32') dotnet.load('/usr/lib/mono/4.5/Accessibility.dll');

const assembly = path.join(__dirname, '..', 'src', 'bin', 'Debug', 'net48', 'UIAutomation.dll');
dotnet.require(assembly);
dotnet.load(assembly);

const name = process.argv[2];
const tree = new dotnet.UIAutomation.Controller().GetElementTree(name, 10, 200);
console.log(tree ? tree.ToJsonString(true) : `No window is named "${name}".`);
