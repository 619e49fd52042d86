namespace FlowInspector3.Windows.Crypto
{
}
