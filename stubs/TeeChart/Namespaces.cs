// Stand-in of the TeeChart chart library for this project: namespaces the code imports that hold nothing it uses.
namespace Steema.TeeChart.Themes { internal static class NamespaceMarker { } }
namespace Steema.TeeChart.Events { internal static class NamespaceMarker { } }
namespace Steema.TeeChart.Editors { internal static class NamespaceMarker { } }
namespace Steema.TeeChart.Constants { internal static class NamespaceMarker { } }
namespace Steema.TeeChart.Interfaces { internal static class NamespaceMarker { } }
