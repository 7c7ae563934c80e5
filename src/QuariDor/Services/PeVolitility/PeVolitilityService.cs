/*
 * Checks that a date and a stock symbol are present, fetches the matching result DTO from the
 * repository asynchronously, and maps it to a domain result. A blank input returns a failed result
 * with status 400 before the repository is called.
 */
using System.Threading.Tasks;

using QuariDor.Domain.PeVolitility;
using QuariDor.Dtos.Dtos.Json.PeVolitility;
using QuariDor.Dtos.Mappers.Json;
using QuariDor.Repositories.PeVolitility;
using QuariDor.Utils.Extensions;

namespace QuariDor.Services.PeVolitility;

public sealed class PeVolitilityService : IPeVolitilityService
{
    private readonly IPeVolitilityRepository _repository;
    private readonly PeVolitilityDtoMapper _mapper;

    public PeVolitilityService(
        IPeVolitilityRepository repository,
        PeVolitilityDtoMapper mapper)
    {
        repository.IfNullThrowArgumentNullException();
        mapper.IfNullThrowArgumentNullException();

        _repository = repository;
        _mapper = mapper;
    }

    public async Task<PeVolitilityResult> GetPeVolitilityAsync(string? date, string? stockSymbol)
    {
        if (string.IsNullOrWhiteSpace(date))
        {
            return PeVolitilityResult.Failed(400, "date is required.");
        }

        if (string.IsNullOrWhiteSpace(stockSymbol))
        {
            return PeVolitilityResult.Failed(400, "stockSymbol is required.");
        }

        // The DTO is nullable and goes to the mapper unchanged, so the mapper decides what a
        // missing result becomes.
        PeVolitilityResultDto? dto =
            await _repository.GetPeVolitilityAsync(date, stockSymbol);

        return _mapper.MapToDomain(dto);
    }
}
