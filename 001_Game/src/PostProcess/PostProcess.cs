// TimeStopRenderer.cs names this namespace in a using; it holds no types yet.
namespace PostProcess
{
}
