// Stand-in for SerializeHelper's DontSaveField (Cherno's SerializeHelper): marks a field the save game leaves out; a marker only.
using System;

public class DontSaveField : Attribute
{
}
