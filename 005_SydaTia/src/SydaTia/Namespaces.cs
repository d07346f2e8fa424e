// Namespaces of SydaTia that files of the tree import without using a type of them.
namespace SydaTia.Configuration { }
namespace SydaTia.Localization { }
namespace SydaTia.Controls { }
namespace SydaTia.Extension { }
namespace SydaTia.Preview { }
namespace SydaTia.Misc { }
namespace SydaTia.DataFormat { }
namespace SydaTia.Error { }
namespace SydaTia.Instrument { }
