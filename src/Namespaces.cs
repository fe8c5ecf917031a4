// Namespaces that files of the game only import (a `using` line) while no type they use is
// declared in them.

// ChooseModel.cs
namespace Common
{
}

// Tutorial.cs, ButtonActionBase.cs
namespace Frontend
{
}

// The cloud actions (CloudAction/*)
namespace CloudTasks
{
}

// GuiDownloadRenderer.cs; TimeSpanExtension stays global, as DateTimeExtension.cs calls it
// without this using.
namespace UnityExtensionsTalriRo
{
}
