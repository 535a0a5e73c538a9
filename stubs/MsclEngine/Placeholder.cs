namespace MsclEngine { }
