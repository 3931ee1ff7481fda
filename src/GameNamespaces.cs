// Own namespaces that files still name in `using` lines; nothing in them is used any more.
namespace GameEnumerators { }
namespace GameStates { }
namespace PlayerDefinitionData { }
